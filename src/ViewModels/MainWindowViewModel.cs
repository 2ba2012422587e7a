/*
 * Models behind the main window: the guest's past orders and a plain settable order model that
 * Converters fills in.
 */
using System;
using System.Collections.Generic;
using Resto.Front.Api.DeliveryHistoryPlugin.ViewModels.Interfaces;

namespace Resto.Front.Api.DeliveryHistoryPlugin.ViewModels
{
    /// <summary>Модель главного окна: прошлые заказы гостя.</summary>
    public sealed class MainWindowViewModel(IEnumerable<IOrderModel> orders) : IMainWindowViewModel
    {
        /// <summary>
        /// The sequence is kept as passed, not copied; a lazy sequence from ConvertToModels is
        /// converted again on each enumeration.
        /// </summary>
        public IEnumerable<IOrderModel> Orders { get; } = orders;
    }

    /// <summary>Модель прошлого заказа.</summary>
    public sealed class OrderModel : IOrderModel
    {
        public int Number { get; set; }
        public DateTime WhenCreated { get; set; }
        public IEnumerable<IOrderItemModel> Items { get; set; }
    }
}
