namespace TelvaRia.Model.HeatMap.Contracts;

/// <summary>
/// At any time the map shows either the zones or the objects.
/// </summary>
public enum HeatMapZoneItemsState
{
    ZonesVisible,
    ObjectsVisible,

    /// <summary>Neither zones nor objects are shown.</summary>
    None,

    Zones = ZonesVisible,

    // The names the multi-game heat map controls (116) use.
    Default = ZonesVisible,
    Value = ObjectsVisible,
    HideAll = None,
    All,
    Full
}
