using Avalonia;
using Extensions = System.Linq.Enumerable;

namespace Pelberia.Baseball.UIModel.HeatMap
{
    /// <summary>
    /// These helpers build zone point sets at runtime from a hit test rather than from serialized
    /// data.
    /// </summary>
    public static class ZoneContainerExtensions
    {
        /// <summary>
        /// Adds a new zone to the container that is created by evaluating a callback function which dertermines the bounds using detected unit points
        /// </summary>
        /// <param name="name">Name of the zone to add</param>
        /// <param name="pointinZone">Method to compute the hittest that is true when the provided point (units) are part of this zone</param>
        /// <remarks>
        /// This should be avoided in normal cases as it requires the method to execute during runtime. Serializing the zone is preferred
        ///</remarks>
        public static void AddZoneFromCallback(this ZonesContainer container, string name, System.Func<Point, Point, bool> pointinZone)
        {
            // Settings must be set before this call. A container made with the empty constructor
            // throws here.
            var settings = container.Settings;
            Point squareTLUnits = settings.BoundsInUnits.TopLeft;
            Point squareBRUints = settings.BoundsInUnits.BottomRight;

            System.Collections.Generic.HashSet<System.Tuple<int, int>> zonePoints = new System.Collections.Generic.HashSet<System.Tuple<int, int>>();
            int minX = (int)squareTLUnits.X;
            int maxX = (int)squareBRUints.X;
            int minY = (int)squareTLUnits.Y;
            int maxY = (int)squareBRUints.Y;
            // Both bounds are inclusive, so every whole unit from the top-left to the bottom-right
            // corner is tested. For example, PitchSystem tests 101 x 101 points.
            for (int x = minX; x <= maxX; x++)
            {
                for (int y = minY; y <= maxY; y++)
                {
                    Point pUnits = new Point(x, y);
                    Point pPixels = Pelberia.Core.HeatMap.HMGridUtils.FromUnitsToPixels(settings, pUnits);
                    // The callback receives the same point in units and in pixels, so a hit test
                    // can use whichever space fits it.
                    if (pointinZone(pUnits, pPixels) == true)
                    {
                        zonePoints.Add(new System.Tuple<int, int>(x, y));
                    }
                }
            }

            container.AddZoneDefinition(name, zonePoints);
        }
    }

}
