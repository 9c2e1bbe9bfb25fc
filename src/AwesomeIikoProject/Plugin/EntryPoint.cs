/*
 * Wires the plugin into the iiko Front host and ties all of its setup and teardown to this
 * object's lifetime. The constructor first builds a Serilog logger that sends each event to an
 * HTTP endpoint, to Sentry and to the host log. It then initializes ViewSession and starts
 * SailPlayPlugin, which receives the subscriptions stack to fill. Dispose undoes these steps in
 * reverse: it stops the plugin, disposes the subscriptions, shuts down ViewSession and finally
 * flushes the logger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Awesome.Iiko.ViewSession;
using Plugin.Extensions;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;
using Serilog;
using PluginContext = Resto.Front.Api.PluginContext;

namespace Plugin
{
    [PluginLicenseModuleId(Consts.PluginLicenseModuleId)]
    public sealed class EntryPoint : IFrontPlugin
    {
        /// <summary>
        /// Стэк с объектами для отписки обработчиков событий, которые в дальнейшем необходимо будет высвободить.
        /// </summary>
        private readonly Stack<IDisposable> subscriptions;

        public EntryPoint()
        {
            subscriptions = new Stack<IDisposable>();

            // A failure is logged to the host log rather than rethrown, and every step after the
            // failing one is skipped.
            try
            {
                // The logger is configured first so that Serilog is ready before ViewSession and
                // SailPlayPlugin start.
                InitializeComponents();
                ViewSession.Initialize();
                SailPlayPlugin.Plugin.Run(subscriptions, Consts.ProjectName, Consts.ReleaseType, Consts.ReleaseVersion);
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }
        }

        private void InitializeComponents()
        {
            InitializeLogger();
            SailPlayPlugin.PluginContext.Initialize();
        }

        /// <summary>
        /// Sentry records Information and higher as breadcrumbs (up to 100) but sends only Warning
        /// and higher as events; the null queueLimitBytes puts no size cap on the HTTP sink's
        /// buffer.
        /// </summary>
        private static void InitializeLogger()
        {
            Log.Logger = new LoggerConfiguration()
                .Enrich.WithProperty(nameof(Consts.ProjectName), Consts.ProjectName)
                .Enrich.WithProperty(nameof(Consts.SourceName), Consts.SourceName)
                .Enrich.WithProperty(nameof(Consts.ReleaseVersion), Consts.ReleaseVersion)
                .Enrich.WithProperty(nameof(Consts.ReleaseType), Consts.ReleaseType)
                .WriteTo.Http(Consts.ElkUrl, queueLimitBytes: null)
                .WriteTo.Sentry(item =>
                {
                    item.Dsn = Consts.SentryDsn;
                    item.SendDefaultPii = true;
                    item.StackTraceMode = Sentry.StackTraceMode.Enhanced;
                    item.MaxBreadcrumbs = 100;
                    item.Environment = Consts.ReleaseType;
                    item.Release = Consts.ReleaseVersion;
                    item.MinimumBreadcrumbLevel = Serilog.Events.LogEventLevel.Information;
                    item.MinimumEventLevel = Serilog.Events.LogEventLevel.Warning;
                    item.DefaultTags.Add(nameof(Consts.ProjectName), Consts.ProjectName);
                    item.DefaultTags.Add(nameof(Consts.SourceName), Consts.SourceName);
                    item.DefaultTags.Add(nameof(Consts.ReleaseVersion), Consts.ReleaseVersion);
                    item.DefaultTags.Add(nameof(Consts.ReleaseType), Consts.ReleaseType);
                    AddIikoTags(item);
                })
                .WriteTo.IikoSink()
                .CreateLogger();
        }

        /// <summary>
        /// These tags are read from the host once, while the logger is being built, so later
        /// changes to the terminal or restaurant are not reflected.
        /// </summary>
        private static void AddIikoTags(Sentry.Serilog.SentrySerilogOptions item)
        {
            var terminal = PluginContext.Operations.GetHostTerminal();
            item.DefaultTags.Add("TerminalId", terminal.Id.ToString());
            item.DefaultTags.Add("TerminalName", terminal.Name);

            var restaurant = PluginContext.Operations.GetHostRestaurant();
            item.DefaultTags.Add("RestaurantName", restaurant.Name);
            item.DefaultTags.Add("DepartmentCode", restaurant.DepartmentCode);
        }


        /// <summary>
        /// Tears down in the reverse of the constructor's order, and each stage has its own try so
        /// that a failure does not skip the stages after it.
        /// </summary>
        public void Dispose()
        {
            try
            {
                SailPlayPlugin.Plugin.Stop();
            }
            catch (InvalidComObjectException)
            {
                // Уведомление об отказе от лицензии.
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }

            // Each Dispose runs in its own try, so one failing subscription still lets the rest be
            // popped and disposed until the stack is empty.
            while (subscriptions.Any())
            {
                try
                {
                    subscriptions.Pop().Dispose();
                }
                catch (InvalidComObjectException)
                {
                    // Уведомление об отказе от лицензии.
                }
                catch (Exception e)
                {
                    PluginContext.Log.Error(e.Message, e);
                }
            }
            
            try
            {
                ViewSession.Shutdown();
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }
            // The flush comes last so that errors logged during shutdown still reach the sinks;
            // the final message goes through the host log because Serilog is already closed.
            Log.CloseAndFlush();
            PluginContext.Log.Info("Plugin stopped.");
        }
    }
}
