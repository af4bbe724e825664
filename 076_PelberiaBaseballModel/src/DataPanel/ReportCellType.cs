namespace Pelberia.Baseball.Model.DataPanel;

/// <summary>
/// Regular is value 0, so an unset cell type is plain rather than a percentage.
/// </summary>
public enum ReportCellType
{
    Regular,
    Percentage,
    Fraction,

    // A cell that shows its count alone (named by the app's report converters, 087).
    Count,

    // A cell that shows its difference from the zone's figure (named by the ball-in-play report, 075).
    DiffFromZone,
}
