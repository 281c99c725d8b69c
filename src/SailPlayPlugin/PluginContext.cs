/*
 * Holds the iikoFront terminal and restaurant, which Initialize reads once from the host. Both
 * stay null until Initialize runs, and their private setters leave it as the only writer.
 */
using Resto.Front.Api;

namespace SailPlayPlugin
{
    /// <summary>
    /// Контекст плагина SailPlay: терминал и ресторан iikoFront.
    /// </summary>
    public static class PluginContext
    {
        public static Terminal Terminal { get; private set; }

        public static Restaurant Restaurant { get; private set; }

        public static void Initialize()
        {
            Terminal = Resto.Front.Api.PluginContext.Operations.GetHostTerminal();
            Restaurant = Resto.Front.Api.PluginContext.Operations.GetHostRestaurant();
        }
    }
}
