/*
 * Holds a grid of cells for a report table, where each cell carries its text, horizontal
 * alignment, bitwise border style and relative width.
 */
namespace Pelberia.Client.Reporting.Generating;

public class TableData
{
    /// <summary>
    /// Declared non-null with null!, so it must be assigned before any code reads it.
    /// </summary>
    public TableDataCell[,] Cells = null!;
}

/// <summary>
/// Bits 1 to 8 only thicken a side, and bits 16 to 128 decide whether that side is drawn at all.
/// </summary>
[Flags]
public enum ReportCellBorderStyle
{
    NoBorders = 0,
    BoldTop = 1,
    BoldBottom = 2,
    BoldRight = 4,
    BoldLeft = 8,
    TopBorder = 16,
    BottomBorder = 32,
    LeftBorder = 64,
    RightBorder = 128,
    /// <summary>
    /// Equals 240 and sets all four sides with no bold bits, so every edge is drawn thin.
    /// </summary>
    AllBorders = LeftBorder | RightBorder | TopBorder | BottomBorder
}

public enum ReportCellHorizontalAlignment
{
    Left,
    Right,
    Center,
    CenterWithDecimalAlignment,
}

public class TableDataCell(
    string content,
    ReportCellHorizontalAlignment contentAlignment,
    ReportCellBorderStyle borderStyle,
    float relativeWidth)
{
    public string Content { get; set; } = content;

    /// <summary>
    /// Alignment is fixed at construction, while content, borders and width can be changed later.
    /// </summary>
    public ReportCellHorizontalAlignment ContentAlignment { get; } = contentAlignment;

    public ReportCellBorderStyle BorderStyle { get; set; } = borderStyle;

    public float RelativeWidth { get; set; } = relativeWidth;
}
