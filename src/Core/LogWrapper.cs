namespace Resto.Front.Api.DeliveryHistoryPlugin.Core
{
    /// <summary>Лог плагина, который пишет в лог фронта.</summary>
    public sealed class LogWrapper(ILog log) : ILogDeliveryHistoryPlugin
    {
        public void Warn(string message) => log.Warn(message);

        public void Error(string message) => log.Error(message);
    }
}
