using System.Linq;

namespace TelvaRia.Core.ViewModels.ReportGrid;

/// <summary>
/// Percentage differences between compared values that decide the colour band. For example, +12 is
/// above 9 but below 25, which gives Higher.
/// </summary>
public static class ColorRadarConstants
{
    public const int MuchLowerPoint = -25;
    public const int LowerPoint = -9;
    public const int HigherPoint = 9;
    public const int MuchHigherPoint = 25;

    // I already defined xaml resources with almost the same values,
    // but it may be difficult to retrieve and compare brushes from xaml sometime...
    public const string MuchLowerBrush = "#FFCA0020";
    public const string LowerBrush = "#FFF4A27C";
    /// <summary>
    /// Fully transparent, so values within the comparable range are not coloured.
    /// </summary>
    public const string ComparableBrush = "#00000000";
    public const string HigherBrush = "#FF96CC6A";
    public const string MuchHigherBrush = "#FF0F8040";
    public const string ThinBorderBrush = "#FFC8D3DF";
}

public enum ColorRadarValue
{
    /// <summary>
    /// Used when no comparison value is available.
    /// </summary>
    Unknown,
    MuchLower,
    Lower,
    Comparable,
    Higher,
    MuchHigher
}
