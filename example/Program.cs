/*
 * Runs the plugin without the host: args[0] is the menu JSON file loaded by the stub operation
 * service, and args[1] is the guest's phone. The stubs are put into PluginContext before the
 * plugin is created. Then the delivery screen button is pressed and the resulting order is
 * printed.
 */
using System;
using System.Linq;
using Stubs;

namespace Resto.Front.Api.DeliveryHistoryPlugin.Example
{
    /// <summary>Играет роль фронта: загружает плагин, нажимает его кнопку на заказе доставки и печатает заказ.</summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var operationService = new OperationService(args[0]);
            PluginContext.Operations = operationService;
            var console = new HostConsole();
            PluginContext.Integration = console;
            PluginContext.Log = console;

            using (new DeliveryHistoryPlugin())
            {
                var order = new DeliveryOrder { Phone = args[1] };
                // Single throws unless exactly one button is on the screen at this point.
                operationService.DeliveryOrderEditScreenButtons.Single().Press(order);
                Console.WriteLine($"Delivery order {order.Phone}:\n{order}");
            }
        }
    }
}
