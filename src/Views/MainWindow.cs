/*
 * Builds the window listing the guest's past delivery orders. Each order's heading is followed by
 * one line per item, with an add button, a text description and a label for the add message.
 * Pressing a button calls the item model's Add and then shows the message the model holds.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Resto.Front.Api.DeliveryHistoryPlugin.Localization;
using Resto.Front.Api.DeliveryHistoryPlugin.ViewModels.Interfaces;

namespace Resto.Front.Api.DeliveryHistoryPlugin.Views
{
    /// <summary>Окно истории заказов доставки гостя.</summary>
    public sealed class MainWindow : Form
    {
        public MainWindow(IMainWindowViewModel viewModel)
        {
            Text = UIResources.MainWindowTitle;
            Size = new Size(900, 650);

            // Top-down flow with wrapping off keeps headings and item lines in one column that
            // scrolls vertically.
            var list = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true, FlowDirection = FlowDirection.TopDown, WrapContents = false };
            // Orders is enumerated once, here, so a lazy sequence is converted at window creation.
            foreach (var order in viewModel.Orders)
            {
                // OrderHeading is a format string: {0} is the order number and {1} is the creation
                // date.
                list.Controls.Add(new Label { AutoSize = true, Padding = new Padding(0, 12, 0, 0), Text = string.Format(UIResources.OrderHeading, order.Number, order.WhenCreated) });
                foreach (var item in order.Items)
                    list.Controls.Add(CreateItemLine(item));
            }

            // Only the list is added, and DockStyle.Fill makes it take the whole client area.
            Controls.Add(list);
        }

        /// <summary>Создает строку позиции: кнопку добавления, описание и сообщение о добавлении.</summary>
        private static Control CreateItemLine(IOrderItemModel item)
        {
            var addedLabel = new Label { AutoSize = true };
            // IsAvailable is read once when the line is built, and the button is not re-enabled or
            // disabled afterwards.
            var addButton = new Button { AutoSize = true, Text = UIResources.AddButton, Enabled = item.IsAvailable };
            // The handler captures this line's label, so each button writes only its own item's
            // message.
            addButton.Click += (sender, args) =>
            {
                item.Add();
                // Read after Add, so it shows what Add left in AddedMessage; if Add throws, the
                // label keeps its previous text.
                addedLabel.Text = item.AddedMessage;
            };

            var line = new FlowLayoutPanel { AutoSize = true, WrapContents = false };
            line.Controls.AddRange(new Control[] { addButton, new Label { AutoSize = true, Text = Describe(item) }, addedLabel });

            return line;
        }

        /// <summary>Описывает позицию: продукт с модификаторами или комбо с компонентами и общими модификаторами.</summary>
        private static string Describe(IOrderItemModel item)
        {
            // Example: name "Margherita", size "30 cm", amount 2 gives "Margherita 30 cm x2".
            // Without a size it gives "Margherita x2".
            var text = $"{item.Name}{(item.ProductSize == null ? "" : " " + item.ProductSize.Name)} x{item.Amount}";
            if (item is IProductOrderItemModel product)
                return text + DescribeModifiers(product.Modifiers, "  ");

            // Every item that is not a product is treated as a compound item; any other
            // IOrderItemModel would make this cast throw InvalidCastException.
            var compound = (ICompoundOrderItemModel)item;

            // Components are indented two spaces and their modifiers four, while common modifiers
            // get two. A null secondary component and an empty modifier list both add nothing.
            return text + DescribeComponent(compound.PrimaryComponent) + DescribeComponent(compound.SecondaryComponent)
                   + DescribeModifiers(compound.CommonModifiers, "  ");
        }

        /// <summary>Описывает компонент комбо с его модификаторами.</summary>
        private static string DescribeComponent(ICompoundOrderItemComponentModel component) =>
            component == null ? "" : $"\n  {component.Name}" + DescribeModifiers(component.Modifiers, "    ");

        /// <summary>Описывает модификаторы, каждый на своей строке.</summary>
        private static string DescribeModifiers(IEnumerable<IModifierModel> modifiers, string indent) =>
            string.Concat(modifiers.Select(m => $"\n{indent}+ {m.Name} x{m.Amount}"));
    }
}
