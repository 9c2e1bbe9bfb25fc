using Plugin;
using Serilog;

namespace SailPlayPlugin
{
    /// <summary>
    /// Контекст плагина SailPlay.
    /// </summary>
    public static class PluginContext
    {
        /// <summary>
        /// Логгер плагина SailPlay.
        /// </summary>
        public static ILogger Log { get; private set; }

        public static void Initialize()
        {
            // Log stays null until this runs. Each event gets the property PluginName.
            Log = Serilog.Log.ForContext(nameof(Consts.PluginName), Consts.PluginName);
        }
    }
}
