/*
 * Finds the interface that selects a window for a view model: the single interface it implements
 * from the namespace of IMainWindowViewModel.
 */
using System;
using System.Linq;
using Resto.Front.Api.DeliveryHistoryPlugin.ViewModels.Interfaces;

namespace Resto.Front.Api.DeliveryHistoryPlugin.ViewModels
{
    /// <summary>Определяет интерфейс модели из ViewModels.Interfaces, по которому выбирается окно.</summary>
    public sealed class ViewModelInterfaceResolver : IViewModelInterfaceResolver
    {
        /// <summary>
        /// Single throws when the model implements none or several interfaces from that namespace.
        /// </summary>
        public Type Resolve(object viewModel) =>
            viewModel.GetType().GetInterfaces().Single(i => i.Namespace == typeof(IMainWindowViewModel).Namespace);
    }
}
