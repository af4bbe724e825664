namespace TelvaRia.Model.HeatMap.Contracts;

/// <summary>
/// At any time the map shows either the zones or the objects.
/// </summary>
public enum HeatMapZoneItemsState
{
    ZonesVisible,
    ObjectsVisible
}
