using System;
using System.Collections.Generic;

namespace Pelberia.Baseball.UIModel.HeatMap
{
    /// <summary>
    /// Defines body of a zone definition
    /// </summary>
    public class ZoneDefinition : IZoneDefinition
    {
        /// <summary>
        /// Creates a new zone definition
        /// </summary>
        public ZoneDefinition()
        {

        }
        /// <summary>
        /// Creates a new zone definition
        /// </summary>
        /// <param name="name">Name of the zone</param>
        /// <param name="points">Points making up the zone definition</param>
        public ZoneDefinition(string name, HashSet<Tuple<int, int>> points)
        {
            // The set is stored by reference, not copied. Later changes by the caller alter the
            // zone's hit test.
            Name = name;
            Points = points;
        }

        /// <summary>
        /// Gets or sets the name of the zone
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the set of points that make up the zone region. These are used to compute hittests
        /// </summary>
        public HashSet<Tuple<int, int>> Points { get; set; }
    }
}
