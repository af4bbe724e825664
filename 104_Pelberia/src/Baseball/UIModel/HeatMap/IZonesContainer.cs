/*
 * Declares named zones and a named container that lists them and finds the zone holding a point in
 * grid units.
 */
using System.Collections.Generic;
using Avalonia;
using Pelberia.Core.HeatMap;

namespace Pelberia.Baseball.UIModel.HeatMap;

public interface IZoneDefinition {
    public string Name { get; }
}

public interface IZonesContainer {
    public string Name { get; }
    public IEnumerable<IZoneDefinition> Zones { get; }
    public IZoneDefinition Find(HMGridInputSettings system, Point pointInUnits);
}
