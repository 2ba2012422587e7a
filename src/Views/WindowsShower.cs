/*
 * Shows the window that matches a view model's interface as a modal dialog on a separate STA
 * thread, and blocks the caller until the window closes. It looks up the resolver, the window look
 * and the log in the shared container at call time, so they must be registered before Show is
 * called. The host's main window, found through its process id, becomes the dialog's owner when it
 * exists.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Resto.Front.Api.DeliveryHistoryPlugin.Core;
using Resto.Front.Api.DeliveryHistoryPlugin.Core.SimpleIoC;
using Resto.Front.Api.DeliveryHistoryPlugin.Helpers;
using Resto.Front.Api.DeliveryHistoryPlugin.ViewModels.Interfaces;

namespace Resto.Front.Api.DeliveryHistoryPlugin.Views
{
    /// <summary>Показывает окна плагина модально поверх главного приложения.</summary>
    public sealed class WindowsShower(int mainApplicationProcessId) : IWindowsShower
    {
        public void Show(object viewModel)
        {
            // Resolved on the calling thread, so a model without exactly one matching interface
            // throws to the caller instead of being logged.
            var viewModelInterface = ContainerService.Instance.Resolve<IViewModelInterfaceResolver>().Resolve(viewModel);

            // The window gets an STA thread of its own, and the caller waits until it is closed.
            var thread = new Thread(() =>
            {
                try
                {
                    // CreateWindow throws NotSupportedException for any interface other than
                    // IMainWindowViewModel; the catch below logs it.
                    using (var window = CreateWindow(viewModelInterface, viewModel))
                    {
                        // The look is applied before ShowDialog, so font, position and topmost
                        // take effect before the window appears.
                        ContainerService.Instance.Resolve<IWindowResourceHelper>().Apply(window);
                        // A null owner shows the dialog without an owner.
                        window.ShowDialog(GetMainApplicationWindow());
                    }
                }
                catch (Exception ex)
                {
                    // Errors on the window thread are only logged, so Show returns normally to its
                    // caller.
                    ContainerService.Instance.Resolve<ILogDeliveryHistoryPlugin>().Error($"Failed to show the window for {viewModelInterface.Name}: {ex}");
                }
            });
            // Windows Forms windows need a single-threaded apartment, and the state must be set
            // before Start, because it cannot be changed once the thread is running.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Join makes Show wait until the dialog is closed, as IWindowsShower requires.
            thread.Join();
        }

        /// <summary>Создает окно для интерфейса модели.</summary>
        private static Form CreateWindow(Type viewModelInterface, object viewModel) =>
            viewModelInterface == typeof(IMainWindowViewModel)
                ? new MainWindow((IMainWindowViewModel)viewModel)
                : throw new NotSupportedException($"No window for {viewModelInterface.Name}");

        /// <summary>Возвращает окно главного приложения или null, если у процесса нет окна.</summary>
        private IWin32Window GetMainApplicationWindow()
        {
            // GetProcessById throws ArgumentException if no process with that id is running;
            // MainWindowHandle is zero when the process has no main window.
            var handle = Process.GetProcessById(mainApplicationProcessId).MainWindowHandle;
            if (handle == IntPtr.Zero)
                return null;

            // NativeWindow wraps the existing handle so it can be passed where ShowDialog expects
            // an IWin32Window.
            var owner = new NativeWindow();
            owner.AssignHandle(handle);

            return owner;
        }
    }
}
