namespace TelvaRia.Model.HeatMap.Contracts;

/// <summary>
/// Selects how multi-game shot data is drawn.
/// </summary>
public enum MultiGameShowType
{
    HeatMap,
    Zones,
    GameShots,

    // The names the multi-game heat map controls (116) use.
    Heat = HeatMap,
    ShootingZones = Zones,
    Voronoi
}
