namespace Pelberia.Baseball.Model.MultiGame;

/// <summary>
/// The type of Pitch that will be displayed
/// </summary>
[Flags]
public enum ZoneSprayChartPitchViewType
{
    /// <summary>
    /// With Type
    /// </summary>
    Type = 1,

    /// <summary>
    /// With AVG
    /// </summary>
    Efficiency = 2,

    /// <summary>
    /// With Zones
    /// </summary>
    Zones = 4
}
