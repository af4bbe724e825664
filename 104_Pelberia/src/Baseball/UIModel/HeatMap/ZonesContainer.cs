using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Pelberia.Core.HeatMap;

namespace Pelberia.Baseball.UIModel.HeatMap
{
    /// <summary>
    /// Defines a container to store zone definitions
    /// </summary>
    public class ZonesContainer : IZonesContainer
    {
        /// <summary>
        /// Zones are kept in the order they were added. Find returns the first match, so earlier
        /// zones win where points overlap.
        /// </summary>
        List<ZoneDefinition> _zones = new List<ZoneDefinition>();

        /// <summary>
        /// Creates a new empty zones container
        /// </summary>
        public ZonesContainer()
        {

        }

        /// <summary>
        /// Creates a new zone container with the provided name and settings for the container
        /// </summary>
        /// <param name="name">Name of the container</param>
        /// <param name="settings">Heatmap settings that are cached and stored with the container</param>
        public ZonesContainer(string name, HMGridInputSettings settings)
        {
            Name = name;
            Settings = settings;
        }

        /// <summary>
        /// Gets or sets the name of the zone
        /// This is also used to look up the zone in the ZoneRegistry
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the settings assigned to the zones container
        /// This defines the bounds in units and Pixels where the computation is done.
        /// </summary>
        public HMGridInputSettings Settings { get; set; }

        /// <summary>
        /// Gets the set of zones that are defined with the zones container
        /// </summary>
        public IEnumerable<ZoneDefinition> Zones { get { return _zones; } }

        /// <summary>
        /// Gets the set of zones that are defined with the zones container
        /// </summary>
        IEnumerable<IZoneDefinition> IZonesContainer.Zones { get { return Zones; } }
               
        /// <summary>
        /// Adds a new zone definition for the provided name and zones
        /// </summary>
        /// <param name="name">Name of the zone to create</param>
        /// <param name="zonePoints">Points used to define the zone</param>
        /// <returns>New zone definition</returns>
        public IZoneDefinition AddZoneDefinition(string name, HashSet<Tuple<int, int>> zonePoints)
        {
            var zd = new ZoneDefinition(name, zonePoints);
            _zones.Add(zd);
            return zd;
        }

        /// <summary>
        /// Attempts to find the zone in the container that corresponds to the provided point in the coordinate system. It is possible that the points exist outside of this container
        /// or the container did not define the zone specifically
        /// </summary>
        /// <param name="system">System describing the bounds and the point provided</param>
        /// <param name="pointInUnits">Point in the coordinate system used</param>
        public IZoneDefinition Find(HMGridInputSettings system, Point pointInUnits)
        {
            Point pointInthisSystem;
            // When the unit bounds match, the point is used directly. Otherwise it is mapped
            // through pixel space: source units to source pixels, then scaled into this
            // container's pixel bounds, then converted to this container's units.
            if(system.BoundsInUnits == Settings.BoundsInUnits)
            {
                pointInthisSystem = pointInUnits;
            }
            else
            {
                Point pointInPixels = HMGridUtils.FromUnitsToPixels(system, pointInUnits);
                Point pointConverted = HMGridUtils.ConvertPointFromRectToOther(pointInPixels, system.BoundsInPixels, Settings.BoundsInPixels, true);
                pointInthisSystem = HMGridUtils.FromPixelsToUnits(Settings, pointConverted);
            }

            // The cast to int truncates toward zero, so a point at -0.7 and a point at 0.7 both
            // map to cell 0. This must match how the zone points were sampled.
            Tuple<int, int> point = new Tuple<int, int>((int)pointInthisSystem.X, (int)pointInthisSystem.Y);
            // The result is null when no zone contains the point, including points outside the
            // container.
            return _zones.FirstOrDefault(z => z.Points.Contains(point));
        }
    }
}
