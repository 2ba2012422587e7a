// Stand-in for the cloud orders service's contracts: the history request, the response and its past orders.
using System;
using iikoTransport.PublicApi.Contracts.Deliveries.Response.Order;
using JsonSubTypes;
using Newtonsoft.Json;

namespace iikoTransport.OrdersService.Contracts.FrontPlugin
{
    /// <summary>Запрос истории заказов доставки гостя.</summary>
    public sealed class GetOrdersHistoryRequest(string phone)
    {
        public string Phone { get; } = phone;
    }

    /// <summary>Ответ с историей заказов доставки гостя.</summary>
    public sealed class GetOrdersHistoryResponse
    {
        public Guid CorrelationId { get; set; }
        public OrderInfo[] Orders { get; set; }
    }
}

namespace iikoTransport.PublicApi.Contracts.Deliveries.Response.Order
{
    /// <summary>Прошлый заказ доставки.</summary>
    public sealed class OrderInfo
    {
        public int Number { get; set; }
        public DateTime WhenCreated { get; set; }
        public OrderItem[] Items { get; set; }
    }

    /// <summary>Ссылка на объект меню: id и имя.</summary>
    public sealed class EntityRef
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>Позиция заказа. Вид позиции выбирается по полю type; позиция неизвестного вида остается этим классом.</summary>
    [JsonConverter(typeof(JsonSubtypes), "type")]
    [JsonSubtypes.KnownSubType(typeof(ProductOrderItem), "Product")]
    [JsonSubtypes.KnownSubType(typeof(CompoundOrderItem), "Compound")]
    public class OrderItem
    {
        public EntityRef Product { get; set; }
        public EntityRef Size { get; set; }
        public decimal Amount { get; set; }
    }

    /// <summary>Позиция-продукт.</summary>
    public sealed class ProductOrderItem : OrderItem
    {
        public OrderItemModifier[] Modifiers { get; set; }
    }

    /// <summary>Комбо-позиция.</summary>
    public sealed class CompoundOrderItem : OrderItem
    {
        public EntityRef Template { get; set; }
        public CompoundOrderItemComponent PrimaryComponent { get; set; }
        public CompoundOrderItemComponent SecondaryComponent { get; set; }
        public OrderItemModifier[] CommonModifiers { get; set; }
    }

    /// <summary>Компонент комбо-позиции.</summary>
    public sealed class CompoundOrderItemComponent
    {
        public EntityRef Product { get; set; }
        public OrderItemModifier[] Modifiers { get; set; }
    }

    /// <summary>Модификатор позиции.</summary>
    public sealed class OrderItemModifier
    {
        public EntityRef Product { get; set; }
        public EntityRef ProductGroup { get; set; }
        public decimal Amount { get; set; }
    }
}

namespace iikoTransport.Utils
{
    /// <summary>Чтение объектов из JSON.</summary>
    public static class JsonExtensions
    {
        public static T FromJson<T>(this string json) => JsonConvert.DeserializeObject<T>(json);
    }
}
