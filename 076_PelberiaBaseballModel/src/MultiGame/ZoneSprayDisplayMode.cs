namespace Pelberia.Baseball.Model.MultiGame;

/// <summary>
/// Represents the modes that zone spray charts will display numerics as.
/// </summary>
[Flags]
public enum ZoneSprayDisplayMode
{
    /// <summary>
    /// Display numbers as totals
    /// </summary>
    Totals = 0b0000_0001,

    /// <summary>
    /// Display numbers as percentages
    /// </summary>
    Percentage = 0b0000_0010,

    /// <summary>
    /// Display numbers as AVG stats
    /// </summary>
    AVG = 0b0000_0100,

    /// <summary>
    /// Display numbers as OBP stats
    /// </summary>
    OBP = 0b0000_1000,

    /// <summary>
    /// Display numbers as SLG stats
    /// </summary>
    SLG = 0b0001_0000,

    /// <summary>
    /// Display numbers as OPS stats
    /// </summary>
    OPS = 0b0010_0000,

    /// <summary>
    /// No mode chosen yet (no flag set).
    /// </summary>
    NA = 0,
}
