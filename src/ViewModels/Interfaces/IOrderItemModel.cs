using System;
using System.Collections.Generic;
using iikoTransport.PublicApi.Contracts.Deliveries.Response.Order;

namespace Resto.Front.Api.DeliveryHistoryPlugin.ViewModels.Interfaces
{
    /// <summary>Модель позиции прошлого заказа.</summary>
    public interface IOrderItemModel
    {
        /// <summary>Название позиции.</summary>
        string Name { get; }

        /// <summary>Количество.</summary>
        decimal Amount { get; }

        /// <summary>Размер или null.</summary>
        EntityRef ProductSize { get; }

        /// <summary>Можно ли добавить позицию по текущему меню.</summary>
        bool IsAvailable { get; }

        /// <summary>Сообщение о добавлении.</summary>
        string AddedMessage { get; set; }

        /// <summary>Сколько раз позиция добавлена.</summary>
        int AddedCounter { get; set; }

        /// <summary>Добавляет позицию в открытый заказ.</summary>
        void Add();
    }

    /// <summary>Модель позиции-продукта.</summary>
    public interface IProductOrderItemModel : IOrderItemModel
    {
        /// <summary>Id продукта.</summary>
        Guid ProductId { get; }

        /// <summary>Модификаторы продукта.</summary>
        IEnumerable<IModifierModel> Modifiers { get; }
    }

    /// <summary>Модель комбо-позиции.</summary>
    public interface ICompoundOrderItemModel : IOrderItemModel
    {
        /// <summary>Id шаблона комбо.</summary>
        Guid? CompoundTemplateId { get; }

        /// <summary>Основной компонент.</summary>
        ICompoundOrderItemComponentModel PrimaryComponent { get; }

        /// <summary>Дополнительный компонент или null.</summary>
        ICompoundOrderItemComponentModel SecondaryComponent { get; }

        /// <summary>Общие модификаторы комбо.</summary>
        IEnumerable<IModifierModel> CommonModifiers { get; }
    }

    /// <summary>Модель компонента комбо.</summary>
    public interface ICompoundOrderItemComponentModel
    {
        /// <summary>Id продукта.</summary>
        Guid ProductId { get; }

        /// <summary>Название продукта.</summary>
        string Name { get; }

        /// <summary>Модификаторы компонента.</summary>
        IEnumerable<IModifierModel> Modifiers { get; }
    }

    /// <summary>Модель модификатора.</summary>
    public interface IModifierModel
    {
        /// <summary>Id продукта модификатора.</summary>
        Guid ProductId { get; }

        /// <summary>Id группы модификатора или null.</summary>
        Guid? ProductGroupId { get; }

        /// <summary>Название модификатора.</summary>
        string Name { get; }

        /// <summary>Количество.</summary>
        decimal Amount { get; }
    }
}
