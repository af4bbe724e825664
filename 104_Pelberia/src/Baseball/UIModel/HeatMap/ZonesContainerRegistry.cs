using Avalonia;
using Avalonia.Styling;
using Splat;

namespace Pelberia.Baseball.UIModel.HeatMap
{
    /// <summary>
    /// Looks up zones that are known to the UI. This registry attempts to detect zones by deserializing all zones in the resource folder
    /// </summary>
    public static class ZonesContainerRegistry
    {
        /// <summary>
        /// These names act both as resource names and as lookup keys, so one string ties the JSON
        /// file to its registry entry.
        /// </summary>
        private static string[] _zoneGroups;

        static ZonesContainerRegistry()
        {
            _zoneGroups = new string[]
            {
                "PitchZonesDefault"
            };

            foreach (var z in _zoneGroups)
            {
                // Every group is loaded when the class is first touched. A bad resource here fails
                // the type initializer, and every later use of the registry then throws.
                Register(z, ZonesSerializer.GetFromResources(z));
            }
        }

        /// <summary>
        /// Registers new Zones container with the registry
        /// </summary>
        /// <param name="name">Name of the zone</param>
        /// <param name="container">Container to register with the application</param>
        public static void Register(string name, IZonesContainer container)
        {
            // Registering under the same name again adds a newer constant. With Splat the most
            // recent registration is the one returned by Get.
            Locator.CurrentMutable.RegisterConstant(container, typeof(IZonesContainer), name);
        }

        /// <summary>
        /// Gets a registered zone object
        /// </summary>
        /// <param name="name">Name of the zone to load</param>
        /// <returns>Requested Zone</returns>
        public static IZonesContainer Get(string name)
        {
            // If nothing is registered under the name, the result is null.
            return Locator.Current.GetService<IZonesContainer>(name);
        }
    }
}
