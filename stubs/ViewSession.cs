// Plain stand-in for Awesome.Iiko.ViewSession, not on NuGet: the plug-in's WPF view session, and WPF is not run here.
namespace Awesome.Iiko.ViewSession
{
    public static class ViewSession
    {
        public static void Initialize()
        {
        }

        public static void Shutdown()
        {
        }
    }
}
