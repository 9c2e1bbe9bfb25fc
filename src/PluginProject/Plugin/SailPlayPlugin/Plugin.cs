using System;
using System.Collections.Generic;

namespace SailPlayPlugin
{
    /// <summary>
    /// Плагин SailPlay.
    /// </summary>
    public static class Plugin
    {
        /// <summary>
        /// Запускает плагин. Подписки на события iikoFront кладутся в стэк subscriptions.
        /// </summary>
        public static void Run(Stack<IDisposable> subscriptions, string projectName, string releaseType, string releaseVersion)
        {
            // The template binds arguments by position, not by parameter order. :l prints the
            // strings without quotes, e.g. "iiko-sailplay 6.3.7 (dev) started."
            PluginContext.Log.Information("{ProjectName:l} {ReleaseVersion:l} ({ReleaseType:l}) started.", projectName, releaseVersion, releaseType);
        }

        public static void Stop()
        {
            PluginContext.Log.Information("SailPlay plugin stopped.");
        }
    }
}
