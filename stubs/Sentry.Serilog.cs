// Замена Sentry.Serilog, которого нет в реестрах: передаёт события в пакет Sentry.
using System;
using Sentry;
using Sentry.Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;

namespace Sentry.Serilog
{
    public class SentrySerilogOptions : SentryOptions
    {
        /// <summary>
        /// Left unset, this and MinimumEventLevel stay Verbose in this stub, so every event is both
        /// captured and breadcrumbed; Sentry.Serilog defaults them to Information and Error.
        /// </summary>
        public LogEventLevel MinimumBreadcrumbLevel { get; set; }
        public LogEventLevel MinimumEventLevel { get; set; }
    }
}

namespace Serilog
{
    public static class SentrySinkExtensions
    {
        public static LoggerConfiguration Sentry(this LoggerSinkConfiguration configuration, Action<SentrySerilogOptions> configure)
        {
            var options = new SentrySerilogOptions();
            configure(options);
            SentrySdk.Init(options);
            return configuration.Sink(new SentrySink(options));
        }
    }

    internal sealed class SentrySink : ILogEventSink, IDisposable
    {
        private readonly SentrySerilogOptions options;

        public SentrySink(SentrySerilogOptions options)
        {
            this.options = options;
        }

        public void Emit(LogEvent logEvent)
        {
            var message = logEvent.RenderMessage();
            // Уровни Serilog на единицу выше уровней Sentry.
            var level = (SentryLevel)Math.Max(0, (int)logEvent.Level - 1);
            if (logEvent.Level >= options.MinimumEventLevel)
                SentrySdk.CaptureEvent(new SentryEvent(logEvent.Exception) { Message = message, Level = level });
            if (logEvent.Level >= options.MinimumBreadcrumbLevel)
                SentrySdk.AddBreadcrumb(message, level: (BreadcrumbLevel)((int)level - 1));
        }

        public void Dispose() => SentrySdk.Close();
    }
}
