/*
 * Writes the SailPlay start and stop lines to Serilog. Run logs the project, the release and the
 * names of the terminal and restaurant held by PluginContext, so PluginContext.Initialize must run
 * before it.
 */
using System;
using System.Collections.Generic;
using Serilog;

namespace SailPlayPlugin
{
    /// <summary>
    /// Плагин SailPlay.
    /// </summary>
    public static class Plugin
    {
        public static void Run(Stack<IDisposable> subscriptions, string projectName, string releaseType, string releaseVersion)
        {
            // When the host gives no terminal, PluginContext.Terminal is null and reading its Name
            // here throws a NullReferenceException.
            Log.Information("SailPlay plugin started: {ProjectName} {ReleaseType} {ReleaseVersion}, terminal {TerminalName}, restaurant {RestaurantName}",
                projectName, releaseType, releaseVersion, PluginContext.Terminal.Name, PluginContext.Restaurant.Name);
        }

        public static void Stop()
        {
            Log.Information("SailPlay plugin stopped.");
        }
    }
}
