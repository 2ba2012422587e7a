/*
 * Adds a button to the delivery order edit screen that, when clicked, lets the user re-add items
 * from the guest's past delivery orders. The click handler fetches that history by the order's
 * phone from a cloud route and keeps only items that pass the availability checks against active
 * products and their modifier rules. It then shows the items in a window whose add callbacks write
 * into an edit session, and submits that session after the window call returns if it has changes.
 * The click handler sets the static fields for the current order, guest, session and active
 * products, the add methods read them, and the handler clears them at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using iikoTransport.OrdersService.Contracts.FrontPlugin;
using iikoTransport.PublicApi.Contracts.Deliveries.Response.Order;
using iikoTransport.Utils;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;
using Resto.Front.Api.CloudApi.Client;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.DeliveryHistoryPlugin.Core;
using Resto.Front.Api.DeliveryHistoryPlugin.Core.SimpleIoC;
using Resto.Front.Api.DeliveryHistoryPlugin.Helpers;
using Resto.Front.Api.DeliveryHistoryPlugin.Localization;
using Resto.Front.Api.DeliveryHistoryPlugin.ViewModels;
using Resto.Front.Api.DeliveryHistoryPlugin.ViewModels.Interfaces;
using Resto.Front.Api.DeliveryHistoryPlugin.Views;
using Resto.Front.Api.Editors;
using Resto.Front.Api.Editors.Stubs;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.DeliveryHistoryPlugin
{
    /// <summary>
    /// Плагин импорта истории заказов доставки гостя.
    /// </summary>
    [PluginLicenseModuleId(ModuleId)]
    public sealed class DeliveryHistoryPlugin : IFrontPlugin, IDisposable
    {
        /// <summary>
        /// Id модуля фронта, которым покрывается функциональность плагина.
        /// </summary>
        public const int ModuleId = 21076101;

        // Если класс плагина реализует IDisposable, вызов метода Dispose произойдет при удалении плагина из AddIn модели или при закрытии основного приложения.
        private readonly IDisposable buttonRegistration;

        /// <summary>
        /// Created once in the constructor and used by GetOrdersHistory for every button click.
        /// </summary>
        private readonly CloudApiClient cloudApiClient;

        // SVG иконка кнопки плагина. Определяет только форму иконки, отрисовка зависит от стилей кнопки, может быть изменена в зависимости от поведения кнопки.
        // Будет заменена на стандартную иконку Айки, если параметр пуст, или был указан неверный.
        private const string icon = "M170.5,335.5l-135.3-.2c-6.3-.6-11.1-5.9-10.9-12.3V35.6c.2-6.3,5.3-11.4,11.6-11.6h228.4c6.1.2,11,4.9,11.6,10.9v92.7c2.8,13.9,22,13.4,24-.7-1.8-30.4,2.4-63.5,0-93.6-1.4-17.3-15.5-31.4-32.6-33.3L31.7.3C15.4,2.5,2.2,16.3.4,32.6v292.6c1.2,18.1,15.3,32.3,33.3,34h134.8c14.5-1.2,15.7-20.2,2-23.8Z\r\n\r\nM243.7,148.6c-4-5.7-10.2-4.9-16.4-5-5.8-32.5-31.5-59.6-64.5-64.6-1.7-4.8.5-9.1-2.6-13.9-5.9-9.1-20.6-5.8-22,4.9-.3,2.1.6,8-.8,9-32.9,5-58.8,32-64.5,64.6-4.7.3-9.1-.7-13.3,2-9.4,6.1-5.6,21,5.6,22h169.9c9.3-1,14.1-11.4,8.6-19.1ZM97.7,143.8c12.7-55.5,92.1-55.5,104.8,0h-104.8Z\r\n\r\nM157.9,227.6H63.9c-13.1,3.4-12.6,21.2.6,23.8h92.8c14.1-1.9,14.6-21,.7-23.8Z\r\n\r\nM63.9,275.6c-13.1,3.3-12.6,21.1.6,23.7h92.8c14.1-1.9,14.6-21,.7-23.8H63.9Z\r\n\r\nM287.3,221.6c-5.6,1.1-8.8,5.4-9.6,12.7-.6,5.3-.4,10.9-.2,16.3.2,4.8.4,9.7,0,14.2-1.2,1.5-3.2,3.4-5.3,5.3-5.9,5.6-12.6,11.8-12.1,18.7.2,3.3,2.1,6.2,5.6,8.6,2.2,1.5,4.1,2.1,5.9,2.1,3.4,0,6.1-2.2,8.4-4l.6-.5c3.5-2.8,15.9-14.2,18.6-17.8.1-.2.3-.3.4-.5.7-.8,1.6-1.9,1.9-3.6v-43.5s-.1-.5-.1-.5c-2-5.5-8-8.7-14-7.5Z\r\n\r\nM288.5,172.7c-51.4,0-93.3,41.8-93.3,93.3s41.8,93.3,93.3,93.3,93.3-41.8,93.3-93.3-41.8-93.3-93.3-93.3ZM288.5,336.3c-38.8,0-70.3-31.5-70.3-70.3s31.5-70.3,70.3-70.3,70.3,31.5,70.3,70.3-31.5,70.3-70.3,70.3Z";

        /// <summary>
        /// Captured from PluginContext when the type is initialized and shared by all the static
        /// helpers below.
        /// </summary>
        private static readonly IOperationService Operations = PluginContext.Operations;

        /// <summary>
        /// Together with the next three fields, this holds state for the click in progress:
        /// PluginButtonClick sets them before showing the window and resets them to null after it,
        /// and the static add and check methods read them instead of taking parameters.
        /// </summary>
        private static IDeliveryOrder _deliveryOrder;
        private static IEditSession _editSession;
        private static IOrderGuestItem _guest;
        private static IEnumerable<IProduct> _activeProducts;
        /// <summary>
        /// Lazy defers the resolve until the first Show call, because field initializers run before
        /// the constructor body that registers IWindowsShower in the container.
        /// </summary>
        private readonly Lazy<IWindowsShower> windowsShower = new Lazy<IWindowsShower>(() => ContainerService.Instance.Resolve<IWindowsShower>());

        /// <summary>
        /// Создает экземпляр плагина.
        /// </summary>
        public DeliveryHistoryPlugin()
        {
            // Each service is registered with AsSingleton, so later resolves of the same interface
            // share one instance.
            ContainerService.Instance.Register<IViewModelInterfaceResolver>(() => new ViewModelInterfaceResolver())
                            .AsSingleton();

            // The window helper is given the main application's process id taken from the
            // integration API.
            ContainerService.Instance.Register<IWindowsShower>(() => new WindowsShower(PluginContext.Integration.GetMainApplicationProcessId()))
                            .AsSingleton();

            ContainerService.Instance.Register<ILogDeliveryHistoryPlugin>(() => new LogWrapper(PluginContext.Log))
                            .AsSingleton();

            ContainerService.Instance.Register<IWindowResourceHelper>(() => new WindowResourceHelper())
                            .AsSingleton();

            // The button registration below keeps its disposable part in buttonRegistration, and
            // Dispose releases it; the first element of the returned tuple is discarded.
            cloudApiClient = new CloudApiClient();

            (_, buttonRegistration) = Operations.AddButtonToDeliveryOrderEditScreen(UIResources.PluginButtonCaption, false, true, PluginButtonClick, icon);
        }

        /// <summary>
        /// Открывает окно плагина.
        /// </summary>
        /// <param name="value">Кортеж из  IDeliveryOrder.</param>
        private void PluginButtonClick((IDeliveryOrder deliveryOrder, IOperationService os, IViewManager vm, (Guid operationId, string sender, bool isPreview, string parameters)) value)
        {
            // A null result means GetOrdersHistory has already logged the problem and shown an
            // error popup, so the handler only returns.
            var ordersHistory = GetOrdersHistory(value.vm, value.deliveryOrder.Phone);

            if (ordersHistory == null)
                return;

            // Must be loaded before ConvertToModels, because the availability predicate passed to
            // it reads _activeProducts through IsProductAvailable and IsCompoundAvailable.
            _activeProducts = Operations.GetActiveProducts();

            // The predicate filters history items by availability, and the second callback is kept
            // by the models to run later, when the user adds an item from the window.
            var models = Converters.ConvertToModels(
                    ordersHistory,
                    item => IsItemAvailable(item),
                    item => AddOrderItemToDelivery(item))
                 .ToList();

            // With nothing addable, only a popup is shown, and no edit session is created and no
            // order state is set.
            if (models.IsEmpty())
            {
                value.vm.ShowOkPopup(UIResources.MainWindowTitle, UIResources.NoHistory);

                return;
            }

            // These fields must be set before the window is shown, since the add callbacks run
            // while it is open and use them.
            _deliveryOrder = value.deliveryOrder;
            // Items are added to the first guest of the order, or with a null guest when the order
            // has none.
            _guest = value.deliveryOrder.Guests.FirstOrDefault();
            // One session collects every addition made while the window is open, so all of them
            // are submitted together.
            _editSession = value.os.CreateEditSession();

            var viewModel = new MainWindowViewModel(models);
            // The code after this call submits the session and clears the shared fields, so the
            // add callbacks can only work before that point.
            windowsShower.Value.Show(viewModel);

            // Submits only when at least one item was actually added, using the default
            // credentials.
            if (_editSession.HasChanges)
                value.os.SubmitChanges(_editSession, value.os.GetDefaultCredentials());

            // Clearing the shared state keeps a later click from seeing this order or session.
            _editSession = null;
            _deliveryOrder = null;
            _guest = null;
            _activeProducts = null;
        }

        /// <summary>
        /// Получает историю заказов пользователя.
        /// </summary>
        /// <param name="vm"> экран сообщений </param>
        /// <param name="guestPhone"> телефон гостя </param>
        private IEnumerable<OrderInfo> GetOrdersHistory(IViewManager vm, string guestPhone)
        {
            // The phone is the only key sent to the cloud route, so it is written to the log for
            // tracing.
            PluginContext.Log.Info($"Getting deliveries for guest phone {guestPhone}");
            GetOrdersHistoryResponse response;
            try
            {
                // The request carries only the guest phone; the reply JSON is decoded into
                // GetOrdersHistoryResponse by the decoder passed here.
                response = cloudApiClient.Call(
                    route: "PluginsOrders/GetOrdersHistory",
                    request: new GetOrdersHistoryRequest(guestPhone),
                    responseDecoder: json => json.FromJson<GetOrdersHistoryResponse>());
                // An empty reply is reported as a cloud error and turned into null, which the
                // caller treats as stop.
                if (response == null)
                {
                    PluginContext.Log.Warn("No response received");
                    vm.ShowOkPopup(UIResources.Error, UIResources.CloudApiError);

                    return null;
                }

                // The correlation id in the log ties this call to the server side of the request.
                PluginContext.Log.Info($"Response received, CorrelationId {response.CorrelationId}");
            }
            catch (Exception ex)
            {
                // Any exception from the call or from decoding is logged and shown with its
                // message, and null is returned so the handler stops.
                PluginContext.Log.Error("Error: failed to load delivery orders history: " + ex.Message);
                vm.ShowOkPopup(UIResources.Error, UIResources.CloudApiError + ": " + ex.Message);
                return null;
            }

            // Only the order list is passed on; the caller turns it into item models.
            return response.Orders;
        }

        /// <summary>
        /// Добавляет продукт в заказ доставки.
        /// </summary>
        /// <param name="item">модель продукта</param>
        private static void AddOrderItemToDelivery(IOrderItemModel item)
        {
            // Dispatches by model type; a model of neither type adds nothing, but its added
            // message below is still updated.
            if (item is IProductOrderItemModel productModel)
                AddProductItemToDelivery(productModel);

            if (item is ICompoundOrderItemModel compoundModel)
                AddCompoundOrderItemToDelivery(compoundModel);

            // The counter is incremented before the comparison: the first add turns 0 into 1 and
            // shows only the Added text, a second add turns 1 into 2 and appends " x2". The
            // counter grows even when the add helper logged an error and returned early.
            item.AddedMessage = UIResources.Added + ((++item.AddedCounter <= 1) ? "" : (" x" + item.AddedCounter));
        }

        /// <summary>
        /// Добавляет продукт в заказ доставки.
        /// </summary>
        /// <param name="productModel">модель продукта</param>
        private static void AddProductItemToDelivery(IProductOrderItemModel productModel)
        {
            // Для добавления продуктов в заказ можно воспользоваться методами интерфейса IEditSession (Add...Item).
            // Метод IEditSession.AddOrderProductItem(decimal amount, IProduct product, <пропуск>) добавляет товар в заказ, и возвращает интерфейс, позволяющий применять дополнительные
            // методы IEditSession для продолжения настройки заказанного товара, в данном контексте наиболее интересен метод
            // IEditSession.AddOrderModifierItem (decimal amount, IProduct modifier, IProductGroup modifierGroup, Stubs.IOrderItemStub parentStub, <пропуск>) позволяющий добавить модификаторы.

            var product = Operations.GetActiveProducts().FirstOrDefault(p => p.Id == productModel.ProductId);

            // If the product is no longer among the active products, nothing is added and only an
            // error is logged, yet the caller still marks the item as added.
            if (product == null)
            {
                PluginContext.Log.Error($"Failed to find product {productModel.Name} (id {productModel.ProductId})");
                return;
            }

            // A size from history is resolved again by its id; without a size, null is passed to
            // the session.
            var productSize = productModel.ProductSize == null ? null : Operations.GetProductSizeById(productModel.ProductSize.Id);

            // The returned stub represents the new order line and becomes the parent for its
            // modifiers.
            var orderProductItem = _editSession.AddOrderProductItem(productModel.Amount, product, _deliveryOrder, _guest, productSize);

            // An item without modifiers is complete once the product line is added.
            if (productModel.Modifiers == null)
                return;

            // The product's current simple and group modifiers are passed as a tuple so
            // AddModifiers can map history ids onto them.
            AddModifiers(productModel.Modifiers, (Operations.GetSimpleModifiers(product, null), Operations.GetGroupModifiers(product, null)), orderProductItem);
        }

        /// <summary>
        /// Добавляет модификаторы в заказ доставки.
        /// </summary>
        /// <param name="modifierModels">модели модификатора</param>
        /// <param name="availableModifiers">Доступные простые и групповые модификаторы для блюда.</param>
        /// <param name="stub">Вспомогательный объект, представляющий позицию продукта в заказе.</param>
        private static void AddModifiers(IEnumerable<IModifierModel> modifierModels, (IEnumerable<ISimpleModifier>, IEnumerable<IGroupModifier>) availableModifiers, INewEntityStub stub)
        {
            // Each modifier is looked up by id in the passed lists; one that is not found is
            // logged and skipped, and the rest are still added.
            foreach (var modifierModel in modifierModels)
            {
                IProduct modifier;
                IProductGroup modifierGroup = null;

                // Without a group id the modifier is searched among the simple modifiers, and
                // modifierGroup stays null.
                if (!modifierModel.ProductGroupId.HasValue)
                {
                    modifier = availableModifiers.Item1
                        .FirstOrDefault(m => m.Product.Id == modifierModel.ProductId)
                        ?.Product;
                }
                else
                {
                    // With a group id, the group is found first and then the product among that
                    // group's items; if either is missing, modifier becomes null.
                    var group = availableModifiers.Item2
                        .FirstOrDefault(m => m.ProductGroup.Id == modifierModel.ProductGroupId);

                    // The null-conditional operators let a missing group fall through to the
                    // not-found branch instead of throwing.
                    modifier = group?.Items.FirstOrDefault(m => m.Product.Id == modifierModel.ProductId)?.Product;
                    modifierGroup = group?.ProductGroup;
                }

                // The overload is chosen by the stub's runtime type: product line, compound basket
                // or compound component. The decimal amount is cast to int, so 1.5 becomes 1.
                if (modifier != null)
                {
                    if (stub is IOrderProductItemStub productStub)
                        _editSession.AddOrderModifierItem((int)modifierModel.Amount, modifier, modifierGroup, _deliveryOrder, productStub);
                    if (stub is IOrderCompoundItemStub compoundStub)
                        _editSession.AddOrderModifierItem((int)modifierModel.Amount, modifier, modifierGroup, _deliveryOrder, compoundStub);
                    if (stub is IOrderCompoundItemComponentStub componentStub)
                        _editSession.AddOrderModifierItem((int)modifierModel.Amount, modifier, modifierGroup, _deliveryOrder, componentStub);
                }
                else
                    PluginContext.Log.Error($"Failed to find modifier {modifierModel.Name} (product id {modifierModel.ProductId})");
            }
        }

        /// <summary>
        /// Добавляет комбо-позицию в заказ доставки.
        /// </summary>
        /// <param name="compoundModel">модель комбо-продукта</param>
        private static void AddCompoundOrderItemToDelivery(ICompoundOrderItemModel compoundModel)
        {
            // The compound product is found by template id in the cached active products and may
            // be null if none matches.
            var product = _activeProducts.FirstOrDefault(p => p.Template != null && p.Template.Id == compoundModel.CompoundTemplateId);
            var productSize = compoundModel.ProductSize == null ? null : Operations.GetProductSizeById(compoundModel.ProductSize.Id);

            ICompoundItemTemplate compoundItemTemplate;

            // Without a template id, nothing is added to the order; the error is logged and the
            // method returns.
            if (compoundModel.CompoundTemplateId.HasValue)
            {
                compoundItemTemplate = Operations.GetCompoundItemTemplateById(compoundModel.CompoundTemplateId.Value);
            }
            else
            {
                PluginContext.Log.Error($"Failed to find template for compound {compoundModel.Name} (template id {compoundModel.CompoundTemplateId})");
                return;
            }

            // The basket stub returned here is the parent of both components and the common
            // modifiers.
            var compoundBasket = _editSession.AddOrderCompoundItem(product, _deliveryOrder, _guest, productSize);

            // The primary component is always added; the secondary one only when history has it.
            AddCompoundComponent(compoundModel.PrimaryComponent, compoundBasket, compoundItemTemplate);

            if (compoundModel.SecondaryComponent != null)
                AddCompoundComponent(compoundModel.SecondaryComponent, compoundBasket, compoundItemTemplate, false);

            // Common modifiers are matched against the template's common lists and attached to the
            // basket itself, not to a component.
            AddModifiers(compoundModel.CommonModifiers, (compoundItemTemplate.GetCommonSimpleModifiers(null), compoundItemTemplate.GetCommonGroupModifiers(null)), compoundBasket);

            // The amount is set on the basket last, after its components and modifiers are in
            // place.
            _editSession.ChangeOrderCookingItemAmount(compoundModel.Amount, compoundBasket, _deliveryOrder);
        }

        /// <summary>
        /// Добавляет ингредиент в комбо-продукт, который добавляется в заказ доставки.
        /// </summary>
        /// <param name="componentModel">модель ингредиента</param>
        /// <param name="compoundStub">модель комбо-продукта</param>
        /// <param name="template">шаблон комбо-продукта</param>
        /// <param name="isPrimary">Вспомогательный параметр о принадлежности к основному продукту комбо-продукта(если false - к дополнительному продукту)</param>
        private static void AddCompoundComponent(ICompoundOrderItemComponentModel componentModel, INewOrderCompoundItemStub compoundStub, ICompoundItemTemplate template, bool isPrimary = true)
        {
            // The component product comes from the cached active products.
            var product = _activeProducts.FirstOrDefault(p => p.Id == componentModel.ProductId);
            // isPrimary chooses which side of the compound the product fills.
            var orderCompoundItemComponent = isPrimary
                                            ? _editSession.AddPrimaryComponent(product, _deliveryOrder, compoundStub)
                                            : _editSession.AddSecondaryComponent(product, _deliveryOrder, compoundStub);

            // Component modifiers are matched against the template's splittable lists, not the
            // product's own modifiers.
            AddModifiers(componentModel.Modifiers, (template.GetSplittableSimpleModifiers(null), template.GetSplittableGroupModifiers(null)), orderCompoundItemComponent);
        }

        /// <summary>
        /// Проверяет можно ли добавить позицию заказа.
        /// </summary>
        /// <param name="item">модель позиции заказа</param>
        /// <returns> можно ли добавить позицию </returns>
        private static bool IsItemAvailable(OrderItem item) =>
            item switch
            {
                ProductOrderItem product => IsProductAvailable(product),
                CompoundOrderItem compound => IsCompoundAvailable(compound),
                _ => false
            };

        /// <summary>
        /// Проверяет можно ли добавить продукт
        /// </summary>
        /// <param name="productItem">модель продукта</param>
        /// <returns> можно ли добавить продукт </returns>
        private static bool IsProductAvailable(ProductOrderItem productItem)
        {
            // A null item is treated as not available.
            if (productItem == null)
                return false;

            // The product must be in the active list and have IsActive set.
            var product = _activeProducts.FirstOrDefault(p => p.Id == productItem.Product.Id);
            if (product == null || !product.IsActive)
                return false;

            // A size that can no longer be found by id makes the item unavailable.
            if (productItem.Size != null && Operations.TryGetProductSizeById(productItem.Size.Id) == null)
                return false;

            // Both modifier lists are read once and reused by the two checks below.
            var productSimpleModifiers = Operations.GetSimpleModifiers(product, null);
            var productGroupModifiers = Operations.GetGroupModifiers(product, null);

            // First every modifier from history must still be allowed in its amount, then every
            // required modifier must be present.
            if (!AreModifiersAvailable(productItem.Modifiers, productSimpleModifiers, productGroupModifiers))
                return false;

            // Passing both checks is the only way this method returns true.
            if (!CheckRequiredModifiers(productItem.Modifiers, productSimpleModifiers, productGroupModifiers))
                return false;

            return true;
        }

        /// <summary>
        /// Проверяет можно ли добавить модификатор
        /// </summary>
        /// <param name="modifiers">модификаторы</param>
        /// <param name="availableSimpleModifiers">простые модификаторы</param>
        /// <param name="availableGroupModifiers">групповые модификаторы</param>
        private static bool AreModifiersAvailable(OrderItemModifier[] modifiers, IEnumerable<ISimpleModifier> availableSimpleModifiers, IEnumerable<IGroupModifier> availableGroupModifiers)
        {
            // No modifiers in history means nothing to reject here; required ones are checked
            // separately.
            if (modifiers == null || modifiers.Length == 0)
                return true;

            foreach (var modifier in modifiers)
            {
                // A modifier without a group is checked against the simple list, and one with a
                // group against the group list.
                if (modifier.ProductGroup == null)
                {
                    if (!IsSimpleModifierAvailable(modifier, availableSimpleModifiers))
                        return false;
                }
                else
                {
                    if (!IsGroupModifierAvailable(modifier, availableGroupModifiers))
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Проверяет можно ли добавить простой модификатор
        /// </summary>
        private static bool IsSimpleModifierAvailable(OrderItemModifier modifier, IEnumerable<ISimpleModifier> availableModifiers) =>
            availableModifiers.Any(m =>
                m.Product.Id == modifier.Product.Id &&
                m.MinimumAmount <= modifier.Amount &&
                m.MaximumAmount >= modifier.Amount);

        /// <summary>
        /// Проверяет можно ли добавить групповой модификатор
        /// </summary>
        private static bool IsGroupModifierAvailable(OrderItemModifier modifier, IEnumerable<IGroupModifier> availableModifiers)
        {
            // A modifier without a group can never match a group modifier.
            if (modifier.ProductGroup == null)
                return false;

            // The group is matched by id first, so a product that exists only in another group
            // fails.
            var availableGroup = availableModifiers.FirstOrDefault(g => g.ProductGroup.Id == modifier.ProductGroup.Id);
            if (availableGroup == null)
                return false;

            // The amount must lie within the item's bounds: with a minimum of 1 and a maximum of
            // 3, an amount of 2 passes and 4 fails.
            return availableGroup.Items.Any(m =>
                m.Product.Id == modifier.Product.Id &&
                m.MinimumAmount <= modifier.Amount &&
                m.MaximumAmount >= modifier.Amount);
        }


        /// <summary>
        /// Проверяет, что все обязательные модификаторы присутствуют в допустимом количестве.
        /// </summary>
        private static bool CheckRequiredModifiers(OrderItemModifier[] modifiers, IEnumerable<ISimpleModifier> availableSimpleModifiers, IEnumerable<IGroupModifier> availableGroupModifiers)
        {
            // Null is treated as empty so the required checks still run; then any required
            // modifier makes the item unavailable.
            if (modifiers == null)
                modifiers = Array.Empty<OrderItemModifier>();

            // Each simple modifier with a minimum above zero needs at least one history entry with
            // its product and an amount in range; with min 1 and max 2, a single entry of 3 fails.
            if (availableSimpleModifiers.Where(m => m.MinimumAmount > 0)
                                        .Any(requiredModifier => modifiers.All(m =>
                                            m.Product.Id != requiredModifier.Product.Id
                                            || m.Amount < requiredModifier.MinimumAmount
                                            || m.Amount > requiredModifier.MaximumAmount)))
            {
                return false;
            }

            // Only groups with a group minimum or with a required item are checked.
            foreach (var groupModifier in availableGroupModifiers.Where(g => g.MinimumAmount > 0 || g.Items.Any(m => m.MinimumAmount > 0)))
            {
                // Amounts of all history modifiers in this group are added up: entries of 1 and 2
                // give 3, which fails a group maximum of 2.
                var summaryAmount = modifiers.Where(m => m.ProductGroup?.Id == groupModifier.ProductGroup.Id).Sum(m => m.Amount);

                if (summaryAmount < groupModifier.MinimumAmount || summaryAmount > groupModifier.MaximumAmount)
                    return false;

                // Each required item of the group needs an entry with at least its minimum; the
                // upper bound is not checked in this loop.
                foreach (var requiredModifier in groupModifier.Items.Where(m => m.MinimumAmount > 0))
                {
                    if (modifiers.All(m => m.Product.Id != requiredModifier.Product.Id || m.Amount < requiredModifier.MinimumAmount))
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Проверяет можно ли добавить комбо-продукт
        /// </summary>
        private static bool IsCompoundAvailable(CompoundOrderItem compoundItem)
        {
            // A compound without a template can't be matched to a product.
            if (compoundItem == null || compoundItem.Template == null)
                return false;

            // The compound product is found by template id among active products.
            var compoundProduct = _activeProducts.FirstOrDefault(c => c.Template?.Id == compoundItem.Template.Id);
            if (compoundProduct == null)
                return false;

            // The template is loaded by the product's template id and must exist to supply the
            // modifier lists.
            var compoundTemplate = Operations.GetCompoundItemTemplateById(compoundProduct.Template.Id);
            if (compoundTemplate == null)
                return false;

            // Обязательные модификаторы комбо-продукта НЕ обрабатываются, так как из GUI Front они не удаляются.

            if (!AreModifiersAvailable(compoundItem.CommonModifiers, compoundTemplate.GetCommonSimpleModifiers(null), compoundTemplate.GetCommonGroupModifiers(null)))
                return false;

            // Both components are checked against the template's splittable modifier lists.
            var splittableSimpleModifiers = compoundTemplate.GetSplittableSimpleModifiers(null);
            var splittableGroupModifiers = compoundTemplate.GetSplittableGroupModifiers(null);

            // Компоненты комбо-продукта
            if (!IsCompoundComponentAvailable(compoundItem.PrimaryComponent, splittableSimpleModifiers, splittableGroupModifiers) ||
                !IsCompoundComponentAvailable(compoundItem.SecondaryComponent, splittableSimpleModifiers, splittableGroupModifiers, false))
            {
                // Either component failing makes the whole compound unavailable.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Проверяет можно ли добавить компанент комбо-продукта
        /// </summary>
        /// <param name="component">компонент продукта</param>
        /// <param name="simpleModifiers">простые модификаторы</param>
        /// <param name="groupModifiers">групповые модификаторы</param>
        /// <param name="isPrimary">является ли главным продуктом</param>
        private static bool IsCompoundComponentAvailable(CompoundOrderItemComponent component, IReadOnlyCollection<ISimpleModifier> simpleModifiers, IReadOnlyCollection<IGroupModifier> groupModifiers, bool isPrimary = true)
        {
            // A missing primary component fails, while a missing secondary one passes because it
            // is optional.
            if (component == null)
                return !isPrimary;

            // Only presence in the active list is checked here, without the IsActive test that
            // IsProductAvailable applies.
            var product = _activeProducts.FirstOrDefault(p => p.Id == component.Product.Id);
            if (product == null)
                return false;

            // As for a plain product, modifiers must first be allowed and then cover the required
            // ones.
            if (!AreModifiersAvailable(component.Modifiers, simpleModifiers, groupModifiers))
                return false;

            if (!CheckRequiredModifiers(component.Modifiers, simpleModifiers, groupModifiers))
                return false;

            return true;
        }

        /// <summary>
        /// Освобождает неуправляемые ресурсы.
        /// </summary>
        public void Dispose()
        {
            // Если класс плагина реализует IDisposable, вызов метода Dispose произойдет при удалении плагина из AddIn модели или при закрытии основного приложения.
            buttonRegistration.Dispose();
        }
    }
}
