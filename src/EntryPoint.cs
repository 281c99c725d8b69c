/*
 * Starts and stops the plugin inside the iiko front host. The constructor configures the static
 * Serilog logger, initializes the view session and plugin context, and then calls
 * SailPlayPlugin.Plugin.Run, handing it the stack that Dispose later empties. Dispose reverses
 * this order: it stops the plugin, disposes the stacked subscriptions, shuts down the view session
 * and flushes the logger. Each failure is written to the host log and teardown carries on.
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
using Serilog.Events;

namespace Plugin
{

    /// <summary>
    /// Точка входа в плагин.
    /// </summary>
    [PluginLicenseModuleId(Consts.PluginLicenseModuleId)]
    public sealed class EntryPoint : IFrontPlugin
    {
        /// <summary>
        /// Dispose empties this stack newest first, so the last subscription pushed is the first
        /// one released.
        /// </summary>
        private readonly Stack<IDisposable> subscriptions;

        /// <summary>
        /// Конструктор плагина.
        /// </summary>
        public EntryPoint()
        {
            subscriptions = new Stack<IDisposable>();

            // A startup failure is logged and swallowed, so the host still gets a constructed
            // plugin, but every step after the failing one is skipped.
            try
            {
                // Runs first so that Log.Logger is configured before the view session and
                // SailPlayPlugin code run.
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
        
        private static void InitializeLogger()
        {
            // Each event goes to three sinks: the HTTP endpoint at ElkUrl, Sentry, and the host
            // log through IikoSink. The four enriched properties are attached to every event.
            Log.Logger = new LoggerConfiguration()
                .Enrich.WithProperty("ProjectName", Consts.ProjectName)
                .Enrich.WithProperty("SourceName", Consts.SourceName)
                .Enrich.WithProperty("ReleaseVersion", Consts.ReleaseVersion)
                .Enrich.WithProperty("ReleaseType", Consts.ReleaseType)
                .WriteTo.Http(Consts.ElkUrl)
                .WriteTo.Sentry(options =>
                {
                    options.Dsn = Consts.SentryDsn;

                    // Lets Sentry attach its default personally identifiable data to the events it
                    // sends.
                    options.SendDefaultPii = true;
                    options.StackTraceMode = Sentry.StackTraceMode.Enhanced;
                    options.MaxBreadcrumbs = 100;
                    options.Environment = Consts.ReleaseType;
                    options.Release = Consts.ReleaseVersion;

                    // Information and above are kept as breadcrumbs, and only Warning and above
                    // are sent as Sentry events, carrying the breadcrumbs recorded before them.
                    options.MinimumBreadcrumbLevel = LogEventLevel.Information;
                    options.MinimumEventLevel = LogEventLevel.Warning;

                    options.DefaultTags.Add("ProjectName", Consts.ProjectName);
                    options.DefaultTags.Add("SourceName", Consts.SourceName);
                    options.DefaultTags.Add("ReleaseVersion", Consts.ReleaseVersion);
                    options.DefaultTags.Add("ReleaseType", Consts.ReleaseType);

                    AddIikoTags(options);
                })
                .WriteTo.IikoSink()
                .CreateLogger();
        }

        /// <summary>
        /// Reads the host terminal and restaurant once, while the logger is built, so these tags
        /// keep their startup values. An exception here leaves Log.Logger unset and aborts the
        /// whole constructor.
        /// </summary>
        private static void AddIikoTags(Sentry.Serilog.SentrySerilogOptions options)
        {
            var hostTerminal = PluginContext.Operations.GetHostTerminal();

            options.DefaultTags.Add("TerminalId", hostTerminal.Id.ToString());
            options.DefaultTags.Add("TerminalName", hostTerminal.Name);

            var hostRestaurant = PluginContext.Operations.GetHostRestaurant();

            options.DefaultTags.Add("RestaurantName", hostRestaurant.Name);
            options.DefaultTags.Add("DepartmentCode", hostRestaurant.DepartmentCode);
        }

        /// <summary>
        /// Деструктор плагина.
        /// </summary>
        public void Dispose()
        {
            // остановка плагина
            try
            {
                // Stops the plugin before its subscriptions are released.
                // InvalidComObjectException is ignored because it is raised while the application
                // is closing.
                SailPlayPlugin.Plugin.Stop();
            }
            catch (InvalidComObjectException)
            {
                // Возникает при закрытии приложения...
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }

            // освобождаем все наши подписки на события IIKO
            while (subscriptions.Any())
            {
                // Each subscription is disposed in its own try, so one failure does not stop the
                // rest from being released.
                try
                {
                    subscriptions.Pop().Dispose();
                }     
                catch (InvalidComObjectException)
                {
                    // Возникает при закрытии приложения...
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

            // Flushes buffered events to all sinks. After this, Log.Logger no longer writes to
            // them, so the final message goes straight to the host log.
            Log.CloseAndFlush();

            PluginContext.Log.Info("Plugin stopped.");
        }
    }
}
