using System.Windows.Forms;

namespace Resto.Front.Api.DeliveryHistoryPlugin.Helpers
{
    /// <summary>Общий вид окон плагина.</summary>
    public interface IWindowResourceHelper
    {
        /// <summary>Применяет общий вид к окну перед показом.</summary>
        void Apply(Form window);
    }
}
