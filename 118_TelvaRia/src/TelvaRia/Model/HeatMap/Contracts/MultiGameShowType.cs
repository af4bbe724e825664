namespace TelvaRia.Model.HeatMap.Contracts;

/// <summary>
/// Selects how multi-game shot data is drawn.
/// </summary>
public enum MultiGameShowType
{
    HeatMap,
    Zones,
    GameShots
}
