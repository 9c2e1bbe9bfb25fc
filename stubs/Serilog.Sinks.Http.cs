// Замена Serilog.Sinks.Http, которого нет в реестрах: отправляет события POST-запросом в JSON.
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting.Json;

namespace Serilog
{
    public static class HttpSinkExtensions
    {
        /// <summary>
        /// queueLimitBytes is ignored in this stub, while Serilog.Sinks.Http uses it to cap the
        /// bytes held in its queue.
        /// </summary>
        public static LoggerConfiguration Http(this LoggerSinkConfiguration configuration, string requestUri, long? queueLimitBytes)
        {
            return configuration.Sink(new HttpSink(requestUri), new BatchingOptions());
        }
    }

    internal sealed class HttpSink : IBatchedLogEventSink
    {
        private static readonly HttpClient Client = new HttpClient();
        private static readonly JsonFormatter Formatter = new JsonFormatter(",", true);
        private readonly string requestUri;

        public HttpSink(string requestUri)
        {
            this.requestUri = requestUri;
        }

        public async Task EmitBatchAsync(IReadOnlyCollection<LogEvent> batch)
        {
            var body = new StringWriter();
            foreach (var logEvent in batch)
                Formatter.Format(logEvent, body);
            var content = new StringContent("[" + body.ToString().TrimEnd(',') + "]", Encoding.UTF8, "application/json");
            (await Client.PostAsync(requestUri, content)).EnsureSuccessStatusCode();
        }

        public Task OnEmptyBatchAsync() => Task.CompletedTask;
    }
}
