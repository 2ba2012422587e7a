using System;

namespace Resto.Front.Api.DeliveryHistoryPlugin.ViewModels.Interfaces
{
    /// <summary>Определяет интерфейс, через который показывается модель окна.</summary>
    public interface IViewModelInterfaceResolver
    {
        /// <summary>Возвращает интерфейс модели из ViewModels.Interfaces.</summary>
        Type Resolve(object viewModel);
    }
}
