// Stand-in for the host POS application, not rebuilt: a menu from a JSON file, the delivery order edit screen's buttons,
// an edit session that records what is added, delivery orders, and popups and a log that print to the console.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Resto.Front.Api;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Editors;
using Resto.Front.Api.Editors.Stubs;
using Resto.Front.Api.UI;
using ButtonCallback = System.Action<(Resto.Front.Api.Data.Orders.IDeliveryOrder, Resto.Front.Api.IOperationService,
    Resto.Front.Api.UI.IViewManager, (System.Guid, string, bool, string))>;

namespace Stubs
{
    /// <summary>Операции фронта над меню из JSON-файла.</summary>
    public sealed class OperationService : IOperationService
    {
        public OperationService(string menuFile) => JsonConvert.PopulateObject(File.ReadAllText(menuFile), this);

        public List<NamedEntity> Sizes { get; } = new();
        public List<Product> Products { get; } = new();
        public List<ScreenButton> DeliveryOrderEditScreenButtons { get; } = new();
        public int SubmittedSessions { get; private set; }

        public (Guid buttonId, IDisposable buttonRegistration) AddButtonToDeliveryOrderEditScreen(string caption, bool previewSupported, bool enabled, ButtonCallback callback, string iconGeometry)
        {
            var button = new ScreenButton { Screen = this, Caption = caption, Icon = iconGeometry, Callback = callback };
            DeliveryOrderEditScreenButtons.Add(button);
            return (button.Id, button);
        }

        public IReadOnlyList<IProduct> GetActiveProducts() => Products.Where(p => p.IsActive).ToList();

        public IProductSize GetProductSizeById(Guid id) => TryGetProductSizeById(id) ?? throw new KeyNotFoundException($"No product size {id}");

        public IProductSize TryGetProductSizeById(Guid id) => Sizes.FirstOrDefault(s => s.Id == id);

        public IReadOnlyList<ISimpleModifier> GetSimpleModifiers(IProduct product, IProductSize size) => ((Product)product).Modifiers.Simple;

        public IReadOnlyList<IGroupModifier> GetGroupModifiers(IProduct product, IProductSize size) => ((Product)product).Modifiers.Group;

        public ICompoundItemTemplate GetCompoundItemTemplateById(Guid id) => Products.Select(p => p.Template).FirstOrDefault(t => t?.Id == id);

        public IEditSession CreateEditSession() => new EditSession();

        public void SubmitChanges(IEditSession editSession, ICredentials credentials)
        {
            foreach (var (order, entry) in ((EditSession)editSession).Added)
                ((DeliveryOrder)order).Items.Add(entry);
            SubmittedSessions++;
        }

        public ICredentials GetDefaultCredentials() => new DefaultCredentials();

        private sealed class DefaultCredentials : ICredentials
        {
        }
    }

    /// <summary>Кнопка плагина на экране редактирования заказа доставки.</summary>
    public sealed class ScreenButton : IDisposable
    {
        public OperationService Screen { get; set; }
        public Guid Id { get; } = Guid.NewGuid();
        public string Caption { get; set; }
        public string Icon { get; set; }
        public ButtonCallback Callback { get; set; }

        public void Press(IDeliveryOrder order) => Callback((order, Screen, new HostConsole(), (Id, Caption, false, null)));

        public void Dispose() => Screen.DeliveryOrderEditScreenButtons.Remove(this);
    }

    /// <summary>Продукт меню.</summary>
    public sealed class Product : IProduct
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; } = true;
        public ModifierSet Modifiers { get; set; } = new();
        public CompoundItemTemplate Template { get; set; }
        ICompoundItemTemplate IProduct.Template => Template;
    }

    /// <summary>Размер продукта или группа модификаторов.</summary>
    public sealed class NamedEntity : IProductSize, IProductGroup
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>Простые и групповые модификаторы.</summary>
    public sealed class ModifierSet
    {
        public Modifier[] Simple { get; set; } = Array.Empty<Modifier>();
        public GroupModifier[] Group { get; set; } = Array.Empty<GroupModifier>();
    }

    /// <summary>Модификатор с допустимым количеством.</summary>
    public sealed class Modifier : ISimpleModifier
    {
        public Product Product { get; set; }
        IProduct ISimpleModifier.Product => Product;
        public int MinimumAmount { get; set; }
        public int MaximumAmount { get; set; }
    }

    /// <summary>Групповой модификатор.</summary>
    public sealed class GroupModifier : IGroupModifier
    {
        public NamedEntity ProductGroup { get; set; }
        IProductGroup IGroupModifier.ProductGroup => ProductGroup;
        public int MinimumAmount { get; set; }
        public int MaximumAmount { get; set; }
        public Modifier[] Items { get; set; } = Array.Empty<Modifier>();
        IReadOnlyList<ISimpleModifier> IGroupModifier.Items => Items;
    }

    /// <summary>Шаблон комбо: общие модификаторы и модификаторы компонентов.</summary>
    public sealed class CompoundItemTemplate : ICompoundItemTemplate
    {
        public Guid Id { get; set; }
        public ModifierSet Common { get; set; } = new();
        public ModifierSet Splittable { get; set; } = new();

        public IReadOnlyList<ISimpleModifier> GetCommonSimpleModifiers(IProductSize size) => Common.Simple;

        public IReadOnlyList<IGroupModifier> GetCommonGroupModifiers(IProductSize size) => Common.Group;

        public IReadOnlyList<ISimpleModifier> GetSplittableSimpleModifiers(IProductSize size) => Splittable.Simple;

        public IReadOnlyList<IGroupModifier> GetSplittableGroupModifiers(IProductSize size) => Splittable.Group;
    }

    /// <summary>Заказ доставки и его позиции.</summary>
    public sealed class DeliveryOrder : IDeliveryOrder
    {
        public string Phone { get; set; }
        public IReadOnlyList<IOrderGuestItem> Guests { get; set; } = new[] { new Guest() };
        public List<OrderEntry> Items { get; } = new();

        public override string ToString() => string.Concat(Items.Select(i => i.Describe("")));
    }

    /// <summary>Гость заказа.</summary>
    public sealed class Guest : IOrderGuestItem
    {
    }

    /// <summary>Позиция заказа, записанная сессией редактирования, с вложенными компонентами и модификаторами.</summary>
    public class OrderEntry
    {
        public string Kind { get; set; }
        public Product Product { get; set; }
        public NamedEntity Size { get; set; }
        public decimal Amount { get; set; }
        public List<OrderEntry> Children { get; } = new();

        public string Describe(string indent) =>
            $"{indent}{Kind} {Product?.Name}{(Size == null ? "" : " " + Size.Name)}{(Amount == 0 ? "" : " x" + Amount)}\n"
            + string.Concat(Children.Select(c => c.Describe(indent + "  ")));
    }

    /// <summary>Позиция-продукт.</summary>
    public sealed class ProductEntry : OrderEntry, IOrderProductItemStub
    {
    }

    /// <summary>Комбо-позиция.</summary>
    public sealed class CompoundEntry : OrderEntry, INewOrderCompoundItemStub
    {
    }

    /// <summary>Компонент комбо-позиции.</summary>
    public sealed class ComponentEntry : OrderEntry, IOrderCompoundItemComponentStub
    {
    }

    /// <summary>Сессия редактирования, которая записывает добавленное до применения.</summary>
    public sealed class EditSession : IEditSession
    {
        public List<(IDeliveryOrder order, OrderEntry entry)> Added { get; } = new();

        public bool HasChanges => Added.Count > 0;

        public IOrderProductItemStub AddOrderProductItem(decimal amount, IProduct product, IDeliveryOrder order, IOrderGuestItem guest, IProductSize size) =>
            AddItem(order, new ProductEntry { Kind = "Product", Product = (Product)product, Size = (NamedEntity)size, Amount = amount });

        public INewOrderCompoundItemStub AddOrderCompoundItem(IProduct product, IDeliveryOrder order, IOrderGuestItem guest, IProductSize size) =>
            AddItem(order, new CompoundEntry { Kind = "Compound", Product = (Product)product, Size = (NamedEntity)size, Amount = 1 });

        public IOrderCompoundItemComponentStub AddPrimaryComponent(IProduct product, IDeliveryOrder order, INewOrderCompoundItemStub compound) =>
            AddChild(compound, new ComponentEntry { Kind = "Primary", Product = (Product)product });

        public IOrderCompoundItemComponentStub AddSecondaryComponent(IProduct product, IDeliveryOrder order, INewOrderCompoundItemStub compound) =>
            AddChild(compound, new ComponentEntry { Kind = "Secondary", Product = (Product)product });

        public void AddOrderModifierItem(int amount, IProduct modifier, IProductGroup modifierGroup, IDeliveryOrder order, IOrderProductItemStub parent) =>
            AddModifier(amount, modifier, modifierGroup, parent);

        public void AddOrderModifierItem(int amount, IProduct modifier, IProductGroup modifierGroup, IDeliveryOrder order, IOrderCompoundItemStub parent) =>
            AddModifier(amount, modifier, modifierGroup, parent);

        public void AddOrderModifierItem(int amount, IProduct modifier, IProductGroup modifierGroup, IDeliveryOrder order, IOrderCompoundItemComponentStub parent) =>
            AddModifier(amount, modifier, modifierGroup, parent);

        public void ChangeOrderCookingItemAmount(decimal amount, INewEntityStub item, IDeliveryOrder order) => ((OrderEntry)item).Amount = amount;

        private T AddItem<T>(IDeliveryOrder order, T entry) where T : OrderEntry
        {
            Added.Add((order, entry));
            return entry;
        }

        private static T AddChild<T>(INewEntityStub parent, T entry) where T : OrderEntry
        {
            ((OrderEntry)parent).Children.Add(entry);
            return entry;
        }

        private static void AddModifier(int amount, IProduct modifier, IProductGroup modifierGroup, INewEntityStub parent) =>
            AddChild(parent, new OrderEntry { Kind = modifierGroup == null ? "Modifier" : $"Modifier [{((NamedEntity)modifierGroup).Name}]", Product = (Product)modifier, Amount = amount });
    }

    /// <summary>Всплывающие сообщения и лог фронта, выводимые в консоль; главное приложение — этот процесс.</summary>
    public sealed class HostConsole : IViewManager, ILog, IIntegrationService
    {
        public void ShowOkPopup(string title, string message) => Console.WriteLine($"POPUP [{title}] {message}");

        public void Info(string message) => Console.WriteLine("INFO " + message);

        public void Warn(string message) => Console.WriteLine("WARN " + message);

        public void Error(string message) => Console.WriteLine("ERROR " + message);

        public int GetMainApplicationProcessId() => Process.GetCurrentProcess().Id;
    }
}
