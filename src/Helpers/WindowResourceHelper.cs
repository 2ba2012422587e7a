using System.Drawing;
using System.Windows.Forms;

namespace Resto.Front.Api.DeliveryHistoryPlugin.Helpers
{
    /// <summary>Вид окон плагина для сенсорного экрана рядом с фронтом.</summary>
    public sealed class WindowResourceHelper : IWindowResourceHelper
    {
        public void Apply(Form window)
        {
            window.Font = new Font(window.Font.FontFamily, 14);
            window.StartPosition = FormStartPosition.CenterScreen;
            // Stays above the host's full-screen window.
            window.TopMost = true;
            window.ShowInTaskbar = false;
        }
    }
}
