/*
 * Turns the cloud's order history into the window's models. It drops, with a warning, any item
 * that is neither a product nor a compound item, and it drops any order left with no items. Every
 * item model receives the same availability check and add callback that were passed in, and later
 * calls them with its cloud item or with itself. ConvertToModels is an iterator, so nothing is
 * converted or logged until its result is enumerated, and each enumeration builds new model
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using iikoTransport.PublicApi.Contracts.Deliveries.Response.Order;
using Resto.Front.Api.DeliveryHistoryPlugin.Core;
using Resto.Front.Api.DeliveryHistoryPlugin.Core.SimpleIoC;
using Resto.Front.Api.DeliveryHistoryPlugin.ViewModels;
using Resto.Front.Api.DeliveryHistoryPlugin.ViewModels.Interfaces;

namespace Resto.Front.Api.DeliveryHistoryPlugin.Helpers
{
    /// <summary>Преобразует историю заказов из облака в модели окна.</summary>
    public static class Converters
    {
        /// <summary>Возвращает модели заказов, в которых осталась хотя бы одна позиция.</summary>
        public static IEnumerable<IOrderModel> ConvertToModels(IEnumerable<OrderInfo> orders, Func<OrderItem, bool> isAvailable, Action<IOrderItemModel> add)
        {
            // order.Items must not be null, or Select throws.
            foreach (var order in orders)
            {
                // ToList runs the conversion once, so the IsEmpty check and the later readers of
                // Items do not convert again or repeat the warnings.
                var items = order.Items.Select(item => ConvertToModel(item, isAvailable, add)).Where(model => model != null).ToList();

                // Example: an order with one product item and one item of unknown kind is yielded
                // with a single item; an order whose items are all of unknown kind is skipped.
                if (!items.IsEmpty())
                    yield return new OrderModel { Number = order.Number, WhenCreated = order.WhenCreated, Items = items };
            }
        }

        /// <summary>Возвращает модель позиции или null для позиции неизвестного вида.</summary>
        private static IOrderItemModel ConvertToModel(OrderItem item, Func<OrderItem, bool> isAvailable, Action<IOrderItemModel> add)
        {
            // The subclass is matched first, so a ProductOrderItem never reaches the default
            // branch even though it is also an OrderItem.
            switch (item)
            {
                case ProductOrderItem product:
                    // The base constructor gets the cloud item itself, so name, amount and size
                    // are read from it later. Modifiers become a list, with a null array giving an
                    // empty list, and each modifier needs a non-null Product.
                    return new ProductOrderItemModel(item, isAvailable, add)
                    {
                        ProductId = product.Product.Id,
                        Modifiers = ConvertModifiers(product.Modifiers)
                    };
                case CompoundOrderItem compound:
                    // A null Template gives a null template id. A null component becomes a null
                    // component model, and a non-null one needs a non-null Product.
                    return new CompoundOrderItemModel(item, isAvailable, add)
                    {
                        CompoundTemplateId = compound.Template?.Id,
                        PrimaryComponent = ConvertComponent(compound.PrimaryComponent),
                        SecondaryComponent = ConvertComponent(compound.SecondaryComponent),
                        CommonModifiers = ConvertModifiers(compound.CommonModifiers)
                    };
                default:
                    // Resolve throws if no ILogDeliveryHistoryPlugin is registered in the
                    // container.
                    ContainerService.Instance.Resolve<ILogDeliveryHistoryPlugin>()
                                    .Warn($"Order item {item.Product?.Name} of unknown kind {item.GetType().Name} is dropped");
                    // The null is filtered out by the Where in ConvertToModels.
                    return null;
            }
        }

        /// <summary>Преобразует компонент комбо.</summary>
        private static ICompoundOrderItemComponentModel ConvertComponent(CompoundOrderItemComponent component) =>
            component == null
                ? null
                : new CompoundOrderItemComponentModel
                {
                    ProductId = component.Product.Id,
                    Name = component.Product.Name,
                    Modifiers = ConvertModifiers(component.Modifiers)
                };

        /// <summary>Преобразует модификаторы; отсутствующий список становится пустым.</summary>
        private static IEnumerable<IModifierModel> ConvertModifiers(OrderItemModifier[] modifiers) =>
            (modifiers ?? Array.Empty<OrderItemModifier>())
                .Select(m => new ModifierModel { ProductId = m.Product.Id, ProductGroupId = m.ProductGroup?.Id, Name = m.Product.Name, Amount = m.Amount })
                .ToList();
    }
}
