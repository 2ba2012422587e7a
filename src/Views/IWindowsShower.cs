namespace Resto.Front.Api.DeliveryHistoryPlugin.Views
{
    /// <summary>Показывает окна плагина.</summary>
    public interface IWindowsShower
    {
        /// <summary>Показывает окно модели и возвращается, когда окно закрыто.</summary>
        void Show(object viewModel);
    }
}
