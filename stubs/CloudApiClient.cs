// Stand-in for the cloud API client and the cloud orders service behind it, which answers from the orders JSON file
// named by DELIVERY_HISTORY_ORDERS: guests' phones with their past orders.
using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace Resto.Front.Api.CloudApi.Client
{
    /// <summary>Клиент облачного API.</summary>
    public sealed class CloudApiClient
    {
        public const string OrdersFileVariable = "DELIVERY_HISTORY_ORDERS";

        public TResponse Call<TRequest, TResponse>(string route, TRequest request, Func<string, TResponse> responseDecoder)
        {
            if (route != "PluginsOrders/GetOrdersHistory")
                throw new NotSupportedException($"Unknown route {route}");

            var ordersFile = Environment.GetEnvironmentVariable(OrdersFileVariable)
                             ?? throw new InvalidOperationException($"{OrdersFileVariable} is not set");
            // The request travels as JSON, as it would to the real service.
            var phone = (string)JObject.FromObject(request)["Phone"];
            var orders = JObject.Parse(File.ReadAllText(ordersFile))[phone] ?? new JArray();

            return responseDecoder(new JObject { ["CorrelationId"] = Guid.NewGuid(), ["Orders"] = orders }.ToString());
        }
    }
}
