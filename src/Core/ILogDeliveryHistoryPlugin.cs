namespace Resto.Front.Api.DeliveryHistoryPlugin.Core
{
    /// <summary>Лог плагина.</summary>
    public interface ILogDeliveryHistoryPlugin
    {
        /// <summary>Пишет предупреждение.</summary>
        void Warn(string message);

        /// <summary>Пишет ошибку.</summary>
        void Error(string message);
    }
}
