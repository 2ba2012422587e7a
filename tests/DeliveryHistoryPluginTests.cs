/*
 * Drives the delivery history plugin end to end against a test host: a static OperationService
 * loaded from menu.json, registered in PluginContext together with HostConsole, and an orders file
 * chosen through an environment variable. Each test gets a fresh plugin, and Press triggers its
 * single button on a worker task. When a MainWindow opens, the test's action runs on the window's
 * thread and the window is then closed. Results are read from the order's ToString(), from console
 * output, where popups and log warnings appear as text, and from the host's submitted-session
 * count, which all tests share and so compare as a difference.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using iikoTransport.PublicApi.Contracts.Deliveries.Response.Order;
using Resto.Front.Api.CloudApi.Client;
using Resto.Front.Api.DeliveryHistoryPlugin.Core.SimpleIoC;
using Resto.Front.Api.DeliveryHistoryPlugin.Helpers;
using Resto.Front.Api.DeliveryHistoryPlugin.Localization;
using Resto.Front.Api.DeliveryHistoryPlugin.ViewModels.Interfaces;
using Resto.Front.Api.DeliveryHistoryPlugin.Views;
using Stubs;
using Xunit;

// The plugin keeps its state in statics and opens one window at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Resto.Front.Api.DeliveryHistoryPlugin.Tests
{
    /// <summary>
    /// xUnit builds a new instance for every test and calls Dispose afterwards, so each test runs
    /// against its own plugin, and disposing it removes its button before the next test's Press
    /// looks for exactly one.
    /// </summary>
    public sealed class DeliveryHistoryPluginTests : IDisposable
    {
        private const string Phone = "+79001234567";
        /// <summary>
        /// Created once and shared by all tests, so counters such as SubmittedSessions keep
        /// growing; tests take a snapshot first.
        /// </summary>
        private static readonly OperationService Host = StartHost();
        /// <summary>
        /// A new writer is installed for every test, so popup and warning assertions see only this
        /// test's output.
        /// </summary>
        private readonly StringWriter console = new();
        private readonly DeliveryHistoryPlugin plugin = new();

        public DeliveryHistoryPluginTests()
        {
            Console.SetOut(console);
            // Reset for every test, so a test that points the variable elsewhere or clears it does
            // not affect the next one.
            Environment.SetEnvironmentVariable(CloudApiClient.OrdersFileVariable, "orders.json");
        }

        public void Dispose() => plugin.Dispose();

        [Fact]
        public void Load_AddsOneButton_DisposeRemovesIt()
        {
            // Constructing the plugin in the field initializer is enough for its button to be
            // registered.
            var button = Assert.Single(Host.DeliveryOrderEditScreenButtons);
            Assert.Equal(UIResources.PluginButtonCaption, button.Caption);
            Assert.StartsWith("M170.5,335.5l-135.3", button.Icon);

            plugin.Dispose();

            Assert.Empty(Host.DeliveryOrderEditScreenButtons);
        }

        [Fact]
        public void ContainerService_SingletonNewInstancesReplacementAndUnregistered()
        {
            // Instance is one shared object, so registrations made here stay in place for later
            // code in the same run.
            var container = ContainerService.Instance;
            container.Register(() => new object());
            // A plain Register gives a new object on every Resolve.
            Assert.NotSame(container.Resolve<object>(), container.Resolve<object>());

            // AsSingleton makes later Resolves return one cached object.
            container.Register(() => new object()).AsSingleton();
            Assert.Same(container.Resolve<object>(), container.Resolve<object>());

            // Registering the same type again replaces the earlier factory, including a singleton.
            container.Register<object>(() => "replaced");
            Assert.Equal("replaced", container.Resolve<object>());
            // Resolving a type that was never registered throws, and the message names that type.
            Assert.Contains(nameof(StringBuilder), Assert.Throws<InvalidOperationException>(() => container.Resolve<StringBuilder>()).Message);
        }

        [Fact]
        public void History_IsShown_ProductAddedTwiceAndCombo_SubmittedOnClose()
        {
            var submitted = Host.SubmittedSessions;
            string[] texts = null;
            bool[] enabled = null;
            // Three buttons are expected, one per history item in display order: the pizza, the
            // disabled lemonade and the burger combo; enabled is captured before any click.
            var order = Press(Phone, window =>
            {
                var buttons = All(window).OfType<Button>().ToList();
                enabled = buttons.Select(b => b.Enabled).ToArray();
                buttons[0].PerformClick();
                // Labels run heading, item text, item status, so ElementAt(2) is the pizza's
                // status after one click, which reads Added before a count appears.
                var firstClick = All(window).OfType<Label>().ElementAt(2).Text;
                buttons[0].PerformClick();
                buttons[2].PerformClick();
                texts = new[] { firstClick }.Concat(All(window).OfType<Label>().Select(l => l.Text)).ToArray();
            });

            // Each item's status label reads Added x2 after a second click, and stays empty for a
            // disabled item.
            Assert.Equal(new[] { true, false, true }, enabled);
            Assert.Equal(new[]
            {
                "Added",
                string.Format(UIResources.OrderHeading, 1001, new DateTime(2026, 11, 20, 19, 30, 0)),
                "Pizza Large x1\n  + Cheese x2\n  + Thin crust x1\n  + Ketchup x1", "Added x2",
                "Lemonade x2", "",
                string.Format(UIResources.OrderHeading, 1002, new DateTime(2026, 12, 1, 13, 5, 0)),
                "Burger combo x2\n  Burger\n    + Seasoning x1\n  Fries\n    + Seasoning x2\n  + Napkins x3", "Added"
            }, texts);
            // Each pizza click adds a separate product item with its modifiers rather than raising
            // one item's amount; a group modifier shows its group in brackets here but not in the
            // window.
            var pizza = "Product Pizza Large x1\n  Modifier Cheese x2\n  Modifier Thin crust x1\n  Modifier [Sauces] Ketchup x1\n";
            Assert.Equal(pizza + pizza + "Compound Burger combo x2\n  Primary Burger\n    Modifier Seasoning x1\n"
                         + "  Secondary Fries\n    Modifier Seasoning x2\n  Modifier Napkins x3\n", order.ToString());
            // Three clicks produce a single submitted session, made when the window closes.
            Assert.Equal(submitted + 1, Host.SubmittedSessions);
        }

        [Fact]
        public void ClosingWithoutAdding_SubmitsNothing()
        {
            var submitted = Host.SubmittedSessions;

            // With no click, the order gets no items and no session is submitted.
            Assert.Empty(Press(Phone, window => { }).Items);
            Assert.Equal(submitted, Host.SubmittedSessions);
        }

        [Fact]
        public void NoHistoryAndCloudFailures_ShowPopups()
        {
            var submitted = Host.SubmittedSessions;

            // A phone with no history shows a popup instead of a window, so Press gets no window
            // action.
            Press("+70000000000");
            Assert.Contains($"POPUP [{UIResources.MainWindowTitle}] {UIResources.NoHistory}", console.ToString());

            // A missing file becomes an error popup that carries the file exception's message.
            Environment.SetEnvironmentVariable(CloudApiClient.OrdersFileVariable, "missing.json");
            Press(Phone);
            Assert.Contains($"POPUP [{UIResources.Error}] {UIResources.CloudApiError}: Could not find file", console.ToString());

            // Clearing the variable gives an error popup that names it.
            Environment.SetEnvironmentVariable(CloudApiClient.OrdersFileVariable, null);
            Press(Phone);
            Assert.Contains($"POPUP [{UIResources.Error}] {UIResources.CloudApiError}: {CloudApiClient.OrdersFileVariable} is not set", console.ToString());
            Assert.Equal(submitted, Host.SubmittedSessions);
        }

        [Fact]
        public void Availability_FollowsTheCurrentMenu()
        {
            // '#nn' stands for the sample menu's id 00000000-0000-0000-0000-0000000000nn.
            const string crust = "{'product':{'id':'#12'},'amount':1}", ketchup = "{'product':{'id':'#13'},'productGroup':{'id':'#21'},'amount':1}";
            string Pizza(params string[] modifiers) => "{'type':'Product','product':{'id':'#01'},'modifiers':[" + string.Join(",", modifiers) + "]}";
            string Combo(string primary) =>
                "{'type':'Compound','template':{'id':'#31'},'primaryComponent':{'product':{'id':'#" + primary + "'},'modifiers':[{'product':{'id':'#16'},'amount':1}]}}";
            // The Service item produces no button, so the ten buttons map to the other ten items
            // in order; only the first pizza and the combo without a secondary component stay
            // enabled.
            var items = new[]
            {
                Pizza(crust, ketchup),
                "{'type':'Service','product':{'id':'#01'}}", // an unknown kind, not shown
                "{'type':'Product','product':{'id':'#02'}}", // inactive
                "{'type':'Product','product':{'id':'#99'}}", // not on the menu
                Pizza(crust, ketchup).Replace("'modifiers'", "'size':{'id':'#43'},'modifiers'"), // removed size
                Pizza(crust, ketchup, "{'product':{'id':'#11'},'amount':5}"), // above the maximum
                Pizza(crust, ketchup, "{'product':{'id':'#16'},'amount':1}"), // not allowed
                Pizza(ketchup), // required crust missing
                Pizza(crust, ketchup, ketchup, ketchup.Replace("#13", "#14")), // group sum 3 above 2
                Combo("99"), // primary component gone
                Combo("03") // no secondary component
            };
            // The JSON is built with single quotes and then switched to double quotes; the
            // top-level key is the phone, and its value is the list of orders.
            var json = ("{'+70000000001':[{'number':1,'items':[" + string.Join(",", items) + "]}]}").Replace('\'', '"');
            File.WriteAllText("availability.json", Regex.Replace(json, "#(\\d\\d)", "00000000-0000-0000-0000-0000000000$1"));
            Environment.SetEnvironmentVariable(CloudApiClient.OrdersFileVariable, "availability.json");

            bool[] enabled = null;
            Press("+70000000001", window => enabled = All(window).OfType<Button>().Select(b => b.Enabled).ToArray());

            Assert.Equal(new[] { true, false, false, false, false, false, false, false, false, true }, enabled);
        }

        [Fact]
        public void Conversion_DropsUnknownItemsAndEmptyOrders_CallsDelegatesOnlyWhenUsed()
        {
            var calls = 0;
            var product = new ProductOrderItem { Product = new EntityRef { Name = "Pizza" } };
            var orders = new[]
            {
                new OrderInfo { Number = 1, Items = new[] { new OrderItem(), product } },
                new OrderInfo { Number = 2, Items = new[] { new OrderItem() } }
            };

            // The first delegate decides availability and counts its calls through ++calls; the
            // second stands for adding an item and adds 10, so the final count shows which
            // delegate ran and how often.
            var models = Converters.ConvertToModels(orders, item => ++calls > 0 && item == product, item => calls += 10).ToList();

            // The bare OrderItem is dropped with a warning, leaving the pizza; order 2 has nothing
            // left and is dropped entirely, so one model with one item remains.
            var model = (IProductOrderItemModel)Assert.Single(Assert.Single(models).Items);
            Assert.Empty(model.Modifiers);
            Assert.Contains("WARN Order item  of unknown kind", console.ToString());
            // Conversion itself calls neither delegate; availability is asked for only later.
            Assert.Equal(0, calls);
            // IsAvailable calls the first delegate: calls becomes 1, and the item is the pizza, so
            // the result is true.
            Assert.True(model.IsAvailable);
            model.Add();
            // Add calls the second delegate: 1 + 10 = 11, which also proves the availability
            // delegate ran exactly once.
            Assert.Equal(11, calls);
        }

        /// <summary>
        /// Makes the host the plugin's operations service, with two separate HostConsole objects
        /// for process information and for the log.
        /// </summary>
        private static OperationService StartHost()
        {
            var host = new OperationService("menu.json");
            PluginContext.Operations = host;
            PluginContext.Integration = new HostConsole();
            PluginContext.Log = new HostConsole();
            return host;
        }

        // Presses the plugin's button on a new delivery order; a window that opens gets inWindow run on its thread and is closed.
        private static DeliveryOrder Press(string phone, Action<Form> inWindow = null)
        {
            var order = new DeliveryOrder { Phone = phone };
            // The press runs on a worker task, so the test thread stays free to find and close the
            // window while the press is still running.
            var press = Task.Run(() => Host.DeliveryOrderEditScreenButtons.Single().Press(order));
            if (inWindow != null)
            {
                MainWindow window = null;
                // Polls for up to 20 seconds until a MainWindow exists and is visible.
                Assert.True(SpinWait.SpinUntil(() => (window = Application.OpenForms.OfType<MainWindow>().FirstOrDefault())?.Visible == true, 20000));
                // Invoke runs the action and Close on the thread that owns the window, as WinForms
                // controls require.
                window.Invoke((Action)(() =>
                {
                    inWindow(window);
                    window.Close();
                }));
            }

            // The press must finish within 20 seconds; without a window action nothing closes a
            // window, so this only completes when none opens.
            Assert.True(press.Wait(20000));
            return order;
        }

        /// <summary>
        /// Walks depth-first and yields each control before its children, so the Button and Label
        /// sequences follow the layout order that the indexes above rely on.
        /// </summary>
        private static IEnumerable<Control> All(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
    }
}
