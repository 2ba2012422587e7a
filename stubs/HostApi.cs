// Stand-in for the host POS application's plugin API: only the members that the plugin calls.
using System;
using System.Collections.Generic;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Editors;
using Resto.Front.Api.Editors.Stubs;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    /// <summary>Плагин фронта.</summary>
    public interface IFrontPlugin
    {
    }

    /// <summary>Сервисы фронта, доступные плагину.</summary>
    public static class PluginContext
    {
        public static IOperationService Operations { get; set; }
        public static IIntegrationService Integration { get; set; }
        public static ILog Log { get; set; }
    }

    /// <summary>Лог фронта.</summary>
    public interface ILog
    {
        void Info(string message);
        void Warn(string message);
        void Error(string message);
    }

    /// <summary>Сведения о главном приложении.</summary>
    public interface IIntegrationService
    {
        int GetMainApplicationProcessId();
    }

    /// <summary>Учетные данные, с которыми применяются изменения.</summary>
    public interface ICredentials
    {
    }

    /// <summary>Операции фронта.</summary>
    public interface IOperationService
    {
        (Guid buttonId, IDisposable buttonRegistration) AddButtonToDeliveryOrderEditScreen(string caption, bool previewSupported, bool enabled,
            Action<(IDeliveryOrder, IOperationService, IViewManager, (Guid, string, bool, string))> callback, string iconGeometry);
        IReadOnlyList<IProduct> GetActiveProducts();
        IProductSize GetProductSizeById(Guid id);
        IProductSize TryGetProductSizeById(Guid id);
        IReadOnlyList<ISimpleModifier> GetSimpleModifiers(IProduct product, IProductSize size);
        IReadOnlyList<IGroupModifier> GetGroupModifiers(IProduct product, IProductSize size);
        ICompoundItemTemplate GetCompoundItemTemplateById(Guid id);
        IEditSession CreateEditSession();
        void SubmitChanges(IEditSession editSession, ICredentials credentials);
        ICredentials GetDefaultCredentials();
    }
}

namespace Resto.Front.Api.Attributes
{
    /// <summary>Id модуля лицензии, которым покрывается плагин; проверяет его фронт.</summary>
    public sealed class PluginLicenseModuleIdAttribute : Attribute
    {
        public PluginLicenseModuleIdAttribute(int moduleId) => ModuleId = moduleId;

        public int ModuleId { get; }
    }
}

namespace Resto.Front.Api.UI
{
    /// <summary>Показ окон фронта.</summary>
    public interface IViewManager
    {
        void ShowOkPopup(string title, string message);
    }
}

namespace Resto.Front.Api.Data.Orders
{
    /// <summary>Заказ доставки.</summary>
    public interface IDeliveryOrder
    {
        string Phone { get; }
        IReadOnlyList<IOrderGuestItem> Guests { get; }
    }

    /// <summary>Гость заказа.</summary>
    public interface IOrderGuestItem
    {
    }
}

namespace Resto.Front.Api.Data.Assortment
{
    /// <summary>Продукт меню.</summary>
    public interface IProduct
    {
        Guid Id { get; }
        bool IsActive { get; }
        ICompoundItemTemplate Template { get; }
    }

    /// <summary>Размер продукта.</summary>
    public interface IProductSize
    {
    }

    /// <summary>Группа продуктов.</summary>
    public interface IProductGroup
    {
        Guid Id { get; }
    }

    /// <summary>Простой модификатор, в том числе внутри группы.</summary>
    public interface ISimpleModifier
    {
        IProduct Product { get; }
        int MinimumAmount { get; }
        int MaximumAmount { get; }
    }

    /// <summary>Групповой модификатор.</summary>
    public interface IGroupModifier
    {
        IProductGroup ProductGroup { get; }
        int MinimumAmount { get; }
        int MaximumAmount { get; }
        IReadOnlyList<ISimpleModifier> Items { get; }
    }

    /// <summary>Шаблон комбо-продукта.</summary>
    public interface ICompoundItemTemplate
    {
        Guid Id { get; }
        IReadOnlyList<ISimpleModifier> GetCommonSimpleModifiers(IProductSize size);
        IReadOnlyList<IGroupModifier> GetCommonGroupModifiers(IProductSize size);
        IReadOnlyList<ISimpleModifier> GetSplittableSimpleModifiers(IProductSize size);
        IReadOnlyList<IGroupModifier> GetSplittableGroupModifiers(IProductSize size);
    }
}

namespace Resto.Front.Api.Editors
{
    /// <summary>Сессия редактирования заказов.</summary>
    public interface IEditSession
    {
        bool HasChanges { get; }
        IOrderProductItemStub AddOrderProductItem(decimal amount, IProduct product, IDeliveryOrder order, IOrderGuestItem guest, IProductSize size);
        INewOrderCompoundItemStub AddOrderCompoundItem(IProduct product, IDeliveryOrder order, IOrderGuestItem guest, IProductSize size);
        IOrderCompoundItemComponentStub AddPrimaryComponent(IProduct product, IDeliveryOrder order, INewOrderCompoundItemStub compound);
        IOrderCompoundItemComponentStub AddSecondaryComponent(IProduct product, IDeliveryOrder order, INewOrderCompoundItemStub compound);
        void AddOrderModifierItem(int amount, IProduct modifier, IProductGroup modifierGroup, IDeliveryOrder order, IOrderProductItemStub parent);
        void AddOrderModifierItem(int amount, IProduct modifier, IProductGroup modifierGroup, IDeliveryOrder order, IOrderCompoundItemStub parent);
        void AddOrderModifierItem(int amount, IProduct modifier, IProductGroup modifierGroup, IDeliveryOrder order, IOrderCompoundItemComponentStub parent);
        void ChangeOrderCookingItemAmount(decimal amount, INewEntityStub item, IDeliveryOrder order);
    }
}

namespace Resto.Front.Api.Editors.Stubs
{
    /// <summary>Объект, добавленный в сессии редактирования.</summary>
    public interface INewEntityStub
    {
    }

    /// <summary>Позиция продукта в заказе.</summary>
    public interface IOrderProductItemStub : INewEntityStub
    {
    }

    /// <summary>Комбо-позиция в заказе.</summary>
    public interface IOrderCompoundItemStub : INewEntityStub
    {
    }

    /// <summary>Новая комбо-позиция в заказе.</summary>
    public interface INewOrderCompoundItemStub : IOrderCompoundItemStub
    {
    }

    /// <summary>Компонент комбо-позиции.</summary>
    public interface IOrderCompoundItemComponentStub : INewEntityStub
    {
    }
}
