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
        private readonly Stack<IDisposable> subscriptions;

        /// <summary>
        /// Конструктор плагина.
        /// </summary>
        public EntryPoint()
        {
            subscriptions = new Stack<IDisposable>();

            try
            {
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
            Log.Logger = new LoggerConfiguration()
                .Enrich.WithProperty("ProjectName", Consts.ProjectName)
                .Enrich.WithProperty("SourceName", Consts.SourceName)
                .Enrich.WithProperty("ReleaseVersion", Consts.ReleaseVersion)
                .Enrich.WithProperty("ReleaseType", Consts.ReleaseType)
                .WriteTo.Http(Consts.ElkUrl)
                .WriteTo.Sentry(item =>
                {
                    item.Dsn = Consts.SentryDsn;

                    item.SendDefaultPii = true;
                    item.StackTraceMode = Sentry.StackTraceMode.Enhanced;
                    item.MaxBreadcrumbs = 100;
                    item.Environment = Consts.ReleaseType;
                    item.Release = Consts.ReleaseVersion;

                    item.MinimumBreadcrumbLevel = LogEventLevel.Information;
                    item.MinimumEventLevel = LogEventLevel.Warning;

                    item.DefaultTags.Add("ProjectName", Consts.ProjectName);
                    item.DefaultTags.Add("SourceName", Consts.SourceName);
                    item.DefaultTags.Add("ReleaseVersion", Consts.ReleaseVersion);
                    item.DefaultTags.Add("ReleaseType", Consts.ReleaseType);

                    AddIikoTags(item);
                })
                .WriteTo.IikoSink()
                .CreateLogger();
        }

        private static void AddIikoTags(Sentry.Serilog.SentrySerilogOptions item)
        {
            var hostTerminal = PluginContext.Operations.GetHostTerminal();

            item.DefaultTags.Add("TerminalId", hostTerminal.Id.ToString());
            item.DefaultTags.Add("TerminalName", hostTerminal.Name);

            var hostRestaurant = PluginContext.Operations.GetHostRestaurant();

            item.DefaultTags.Add("RestaurantName", hostRestaurant.Name);
            item.DefaultTags.Add("DepartmentCode", hostRestaurant.DepartmentCode);
        }

        /// <summary>
        /// Деструктор плагина.
        /// </summary>
        public void Dispose()
        {
            // остановка плагина
            try
            {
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

            Log.CloseAndFlush();

            PluginContext.Log.Info("Plugin stopped.");
        }
    }
}
