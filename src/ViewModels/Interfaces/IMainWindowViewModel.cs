using System;
using System.Collections.Generic;

namespace Resto.Front.Api.DeliveryHistoryPlugin.ViewModels.Interfaces
{
    /// <summary>Модель главного окна плагина.</summary>
    public interface IMainWindowViewModel
    {
        /// <summary>Прошлые заказы гостя.</summary>
        IEnumerable<IOrderModel> Orders { get; }
    }

    /// <summary>Модель прошлого заказа.</summary>
    public interface IOrderModel
    {
        /// <summary>Номер заказа.</summary>
        int Number { get; }

        /// <summary>Дата создания заказа.</summary>
        DateTime WhenCreated { get; }

        /// <summary>Позиции заказа.</summary>
        IEnumerable<IOrderItemModel> Items { get; }
    }
}
