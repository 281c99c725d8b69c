// Plain stand-in for iikoFront's API (Resto.Front.Api), not on NuGet: the members the plug-in calls, and the host's
// side (a console log, a host with a terminal and a restaurant) for the example and the tests. No licence check here.
using System;

namespace Resto.Front.Api
{
    public interface IFrontPlugin : IDisposable
    {
    }

    public static class PluginContext
    {
        public static ConsoleLog Log { get; set; }

        public static Host Operations { get; set; }
    }

    public class ConsoleLog
    {
        public void Info(string message) => Console.WriteLine("INFO " + message);

        public void Warn(string message) => Console.WriteLine("WARN " + message);

        public void Error(string message) => Console.WriteLine("ERROR " + message);

        public void Error(string message, Exception exception) => Error(message + Environment.NewLine + exception);
    }

    public class Host
    {
        public Terminal Terminal { get; set; }

        public Restaurant Restaurant { get; set; }

        public Terminal GetHostTerminal() => Terminal;

        public Restaurant GetHostRestaurant() => Restaurant;
    }

    public class Terminal
    {
        public Guid Id { get; } = Guid.NewGuid();

        public string Name { get; set; }
    }

    public class Restaurant
    {
        public string Name { get; set; }

        public string DepartmentCode { get; set; }
    }
}

namespace Resto.Front.Api.Attributes
{
    public class PluginLicenseModuleIdAttribute : Attribute
    {
        public PluginLicenseModuleIdAttribute(int moduleId)
        {
        }
    }
}
