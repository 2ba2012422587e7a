/*
 * Models of past order items for the window. The base class reads name, amount and size straight
 * from the cloud item and, on Add, hands itself to the callback it was built with, so the adding
 * is done by whoever supplied that callback. The subclasses only add settable fields that
 * Converters fills in.
 */
using System;
using System.Collections.Generic;
using iikoTransport.PublicApi.Contracts.Deliveries.Response.Order;
using Resto.Front.Api.DeliveryHistoryPlugin.ViewModels.Interfaces;

namespace Resto.Front.Api.DeliveryHistoryPlugin.ViewModels
{
    /// <summary>Модель позиции прошлого заказа.</summary>
    public abstract class OrderItemModel(OrderItem orderItem, Func<OrderItem, bool> isAvailable, Action<IOrderItemModel> add) : IOrderItemModel
    {
        /// <summary>
        /// Null when the cloud item has no product.
        /// </summary>
        public string Name => orderItem.Product?.Name;
        public decimal Amount => orderItem.Amount;
        public EntityRef ProductSize => orderItem.Size;
        // Checked against the menu each time it is read.
        public bool IsAvailable => isAvailable(orderItem);
        /// <summary>
        /// Nothing in these classes sets this; MainWindow shows it right after Add returns.
        /// </summary>
        public string AddedMessage { get; set; }
        /// <summary>
        /// Starts at zero and is changed only from outside these classes.
        /// </summary>
        public int AddedCounter { get; set; }

        /// <summary>
        /// Passes the model rather than the cloud item, so the callback can read the subclass
        /// fields such as product id, modifiers or components.
        /// </summary>
        public void Add() => add(this);
    }

    /// <summary>Модель позиции-продукта.</summary>
    public sealed class ProductOrderItemModel(OrderItem orderItem, Func<OrderItem, bool> isAvailable, Action<IOrderItemModel> add)
        : OrderItemModel(orderItem, isAvailable, add), IProductOrderItemModel
    {
        public Guid ProductId { get; set; }
        public IEnumerable<IModifierModel> Modifiers { get; set; }
    }

    /// <summary>Модель комбо-позиции.</summary>
    public sealed class CompoundOrderItemModel(OrderItem orderItem, Func<OrderItem, bool> isAvailable, Action<IOrderItemModel> add)
        : OrderItemModel(orderItem, isAvailable, add), ICompoundOrderItemModel
    {
        public Guid? CompoundTemplateId { get; set; }
        public ICompoundOrderItemComponentModel PrimaryComponent { get; set; }
        public ICompoundOrderItemComponentModel SecondaryComponent { get; set; }
        public IEnumerable<IModifierModel> CommonModifiers { get; set; }
    }

    /// <summary>Модель компонента комбо.</summary>
    public sealed class CompoundOrderItemComponentModel : ICompoundOrderItemComponentModel
    {
        public Guid ProductId { get; set; }
        public string Name { get; set; }
        public IEnumerable<IModifierModel> Modifiers { get; set; }
    }

    /// <summary>Модель модификатора.</summary>
    public sealed class ModifierModel : IModifierModel
    {
        public Guid ProductId { get; set; }
        public Guid? ProductGroupId { get; set; }
        public string Name { get; set; }
        public decimal Amount { get; set; }
    }
}
