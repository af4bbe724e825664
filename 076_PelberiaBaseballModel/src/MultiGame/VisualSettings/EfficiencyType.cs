namespace Pelberia.Baseball.Model.MultiGame.VisualSettings;

/// <summary>
/// Enumeration for which efficiency type to show.
/// </summary>
public enum EfficiencyType
{
    /// <summary>
    /// Show the average.
    /// </summary>
    BA,

    /// <summary>
    /// Show spray zones.
    /// </summary>
    SprayZones,

    // The catchers' exchange time and the stealers' success rate (named by the charts settings, 075).
    Exchange,
    Stealer,
}
