/*
 * Runs the example host and the plugin in-process and checks what reaches the console: the load
 * and unload messages, that Serilog events at each level arrive through the host log with matching
 * prefixes, and that a load failure from missing host arguments is logged while unloading still
 * completes. Each test gets a fresh StringWriter as Console output and one newline as input, so
 * Main's wait for Enter returns at once.
 */
using System;
using System.IO;
using Example;
using Resto.Front.Api;
using Serilog;
using Xunit;

namespace Tests
{
    public class PluginTests
    {
        private static readonly string[] HostArgs = { "Front 1", "Cafe Sirius", "DEP-42" };
        private readonly StringWriter output = new StringWriter();

        public PluginTests()
        {
            Console.SetOut(output);
            Console.SetIn(new StringReader(Environment.NewLine));
        }

        /// <summary>
        /// Turns platform line endings into "\n" so the asserts can use "\n" on any system.
        /// </summary>
        private string Output => output.ToString().Replace(Environment.NewLine, "\n");

        [Fact]
        public void LoadsAndUnloads()
        {
            Host.Main(HostArgs);
            Assert.Contains("INFO: iiko-sailplay 6.3.7 (dev) started.\n", Output);
            Assert.EndsWith("INFO: SailPlay plugin stopped.\nINFO: Plugin stopped.\n", Output);
            Assert.DoesNotContain("ERROR", Output);
        }

        [Fact]
        public void RoutesEventsByLevel()
        {
            var host = new Host(HostArgs);
            PluginContext.Log = host;
            PluginContext.Operations = host;
            using (new Plugin.EntryPoint())
            {
                Log.Error(new InvalidOperationException("boom"), "failed");
                Log.Error("error");
                Log.Information("info");
                Log.Warning("warning");
            }
            Assert.Contains("ERROR: failed | InvalidOperationException: boom\nERROR: error\nINFO: info\nWARN: warning\n", Output);
        }

        [Fact]
        public void ContainsLoadFailure()
        {
            Host.Main(new string[0]);
            // With no arguments, reading a host name throws, and Main still returns normally, so
            // the load failure is logged as an error and not thrown out of Main.
            Assert.Contains("ERROR: Index was outside the bounds of the array. | IndexOutOfRangeException", Output);
            Assert.EndsWith("INFO: Plugin stopped.\n", Output);
        }
    }
}
