/*
 * Holds compile-time constants for the plugin: its license module id, the Sentry and HTTP log
 * destinations, and the project, source and release labels attached to logs.
 */
namespace Plugin
{
    public static class Consts
    {
        public const int PluginLicenseModuleId = 21016318;
        public const string SentryDsn = "https://SENTRY_PUBLIC_KEY@sentry.logging.example/56";
        public const string ElkUrl = "https://elk.logging.example";
        public const string ReleaseVersion = "2.0.0.666254799";
        public const string ReleaseType = "dev";
        public const string ProjectName = "iiko-sailplay";
        public const string SourceName = "plugin";
        public const string PluginName = "SailPlayPlugin";
    }
}
