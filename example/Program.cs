// Делает часть iikoFront: загружает плагин и выгружает его.
using System;
using Resto.Front.Api;

namespace Example
{
    /// <summary>
    /// One object serves the plugin as both logger and operation service, and GetHostTerminal and
    /// GetHostRestaurant return that same object.
    /// </summary>
    public class Host : ILog, IOperationService, ITerminal, IRestaurant
    {
        private readonly string[] args;

        public Host(string[] args)
        {
            this.args = args;
        }

        public Guid Id { get; } = Guid.NewGuid();
        /// <summary>
        /// Names are read from args positions 0, 1 and 2 on each access, so missing arguments throw
        /// IndexOutOfRangeException on first read, not when Host is built.
        /// </summary>
        string ITerminal.Name => args[0];
        string IRestaurant.Name => args[1];
        public string DepartmentCode => args[2];

        public ITerminal GetHostTerminal() => this;
        public IRestaurant GetHostRestaurant() => this;

        public void Info(string message) => Console.WriteLine("INFO: " + message);
        public void Warn(string message) => Console.WriteLine("WARN: " + message);
        public void Error(string message) => Console.WriteLine("ERROR: " + message);
        /// <summary>
        /// Keeps only the exception's type name and message, with no stack trace: "failed" with
        /// InvalidOperationException("boom") prints "ERROR: failed | InvalidOperationException:
        /// boom".
        /// </summary>
        public void Error(string message, Exception exception) => Error(message + " | " + exception.GetType().Name + ": " + exception.Message);

        public static void Main(string[] args)
        {
            var host = new Host(args);
            PluginContext.Log = host;
            PluginContext.Operations = host;
            // Leaving the using block disposes EntryPoint, which unloads the plugin once Enter has
            // been read.
            using (new Plugin.EntryPoint())
            {
                Console.WriteLine("Plugin loaded. Press Enter to unload it.");
                Console.ReadLine();
            }
        }
    }
}
