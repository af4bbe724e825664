/*
 * Builds a QuestPDF document in which each EditStats entry becomes its own page section. Each
 * section has a header with the mini title, the print date, an upper-left label and the entry's
 * name, then one table per TableData, and a footer with page numbers and a logo. Each Cells grid
 * is read as [column, row]: row 0 gives column titles and widths, the last row becomes the
 * repeating table footer, and the rows between become banded body rows. Subclasses reshape the
 * layout through the virtual column, style and alignment hooks.
 */
using QuestPDF.Elements.Table;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using Pelberia.Client.Reporting.Assets;

namespace Pelberia.Client.Reporting.Generating;

public class BoxScoreGenerator : ReportGeneratorBase
{
    private readonly string _fileName;
    /// <summary>
    /// Lines joined with newlines and placed under the tables of the final EditStats entry only; a
    /// null or empty array adds nothing.
    /// </summary>
    private readonly string[] _reportFooter;
    private readonly string _upperLeftHeader;

    /// <summary>
    /// Each tuple pairs a section title (Item1) with the tables drawn under it (Item2); list order
    /// is the order of the page sections.
    /// </summary>
    public List<(string, TableData[])> EditStats { get; }

    protected virtual string ReportMiniTitle => "Box Score";

    public BoxScoreGenerator(List<(string, TableData[])> editStats, string title, string fileName, string[] reportFooter,
        string upperLeftHeader)
    {
        EditStats = editStats;
        Title = title;
        _fileName = fileName;
        _reportFooter = reportFooter;
        _upperLeftHeader = upperLeftHeader;
    }

    public override void Compose(IDocumentContainer container)
    {
        // Every entry gets a separate page section, so a new entry always starts on a fresh page
        // with its own header.
        foreach (var editStats in EditStats)
        {
            container.Page(page =>
            {
                // Landscape() swaps the width and height of the configured size, so A4 becomes 297
                // x 210 mm.
                page.Size(IsLandscape
                    ? PaperSize.Landscape()
                    : PaperSize);
                page.PageColor(Colors.White);
                page.Margin(10, Unit.Millimetre);

                page.DefaultTextStyle(x => x.FontSize(9));

                // A one-column table whose row 1 holds three overlapping cells told apart only by
                // alignment, so the title, date and label share one line.
                page.Header().PaddingBottom(5, Unit.Millimetre).Table(table =>
                {
                    table.ColumnsDefinition(columns =>
                    {
                        columns.RelativeColumn();
                    });

                    table
                        .Cell()
                        .Row(1)
                        .Column(1)
                        .AlignCenter()
                        .Text(ReportMiniTitle)
                        .FontSize(8);

                    // Read while the page section is composed, so it records generation time,
                    // formatted by the current culture.
                    var now = DateTime.Now;

                    table
                        .Cell()
                        .Row(1)
                        .Column(1)
                        .AlignRight()
                        .Text("Date Printed: " + now.ToShortDateString() + ", " + now.ToShortTimeString())
                        .FontSize(8);

                    // Column indexes are 1-based in QuestPDF placement, so this cell uses
                    // Column(1); the centred and right-aligned cells also share Column 1 in
                    // Row 1.
                    table
                        .Cell()
                        .Row(1)
                        .Column(1)
                        .AlignLeft()
                        .Text(_upperLeftHeader)
                        .FontSize(8);

                    table
                        .Cell()
                        .Row(2)
                        .Column(1)
                        .AlignCenter()
                        .Text(editStats.Item1)
                        .FontSize(12)
                        .Bold();
                });

                page.Content().Column(column =>
                {
                    foreach (var stats in editStats.Item2)
                    {
                        // Dimension 0 counts columns and dimension 1 counts rows: a 5 x 4 array
                        // gives width 5 and height 4, so titles come from row 0, body rows are 1
                        // and 2, and the footer is row 3.
                        var height = stats.Cells.GetUpperBound(1) + 1;
                        var width = stats.Cells.GetUpperBound(0) + 1;

                        column.Spacing(10, Unit.Millimetre);

                        column.Item().Table(table =>
                        {
                            table.ColumnsDefinition(columns =>
                            {
                                // Column 0 is the row-header column; columns 1 to width-1 are
                                // sized from their row-0 cell.
                                AddRowHeaderColumn(columns, stats);

                                for (var x = 1; x < width; x++)
                                {
                                    AddContentColumn(columns, stats.Cells[x, 0], stats);
                                }

                            });

                            table.Header(header =>
                            {
                                // Empty slot above the row-header column, so cell [0,0] is never
                                // drawn.
                                header.Cell();

                                for (var x = 1; x < width; x++)
                                {
                                    var data = stats.Cells[x, 0];

                                    // Only header cells tolerate null, which gives blank text;
                                    // body and footer cells are dereferenced directly and must be
                                    // non-null.
                                    header
                                        .Cell()
                                        .Element(HeaderCellStyle)
                                        .Text(data?.Content);
                                }
                            });

                            // Excludes row 0 (table header) and the last row (table footer); with
                            // height 2 no body rows are drawn.
                            for (var y = 1; y < height - 1; y++)
                            {
                                for (var x = 0; x < width; x++)
                                {
                                    var data = stats.Cells[x, y];

                                    // Cells are added left to right, so each row must supply
                                    // exactly width cells to line up with the column definitions.
                                    table
                                        .Cell()
                                        .SetTableCellBorder(data.BorderStyle)
                                        .Element(c => CellStyle(c, y, x))
                                        .Element(c => SetAlignmentAndPadding(c, x == 0, data.ContentAlignment))
                                        .Text(data.Content);
                                }
                            }

                            // Footer cells repeat on every page the table spans and, unlike the
                            // header, include the row-header column.
                            table.Footer(footer =>
                            {
                                for (var x = 0; x < width; x++)
                                {
                                    var data = stats.Cells[x, stats.Cells.GetUpperBound(1)];

                                    footer
                                        .Cell()
                                        .SetTableCellBorder(data.BorderStyle)
                                        .Element(FooterCellStyle)
                                        .Element(c => SetAlignmentAndPadding(c, x == 0, data.ContentAlignment))
                                        .Text(data.Content);
                                }
                            });
                        });
                    }

                    // Adds the footer lines only inside the last entry's section, after all of its
                    // tables.
                    if ((_reportFooter?.Any() ?? false) && EditStats.IndexOf(editStats) == EditStats.Count - 1)  // Check if there are any footer text items
                    {
                        column
                            .Item()
                            .Text(string.Join(Environment.NewLine, _reportFooter))  // Combine text items with new lines
                            .FontSize(12)
                            .Bold();
                    }
                });

                // Page "x / y" numbering sits on the left, and the logo sits on the right, fitted
                // into an area 5 cm wide.
                page.Footer()
                    .BorderTop(1)
                    .BorderColor(Colors.Black)
                    .PaddingTop(5, Unit.Millimetre)
                    .Row(row =>
                    {
                        row
                            .RelativeItem()
                            .AlignMiddle()
                            .AlignLeft()
                            .Text(text =>
                            {
                                text.Span("Page ");
                                text.CurrentPageNumber();
                                text.Span(" / ");
                                text.TotalPages();
                            });

                        row
                            .RelativeItem()
                            .AlignRight()
                            .Width(5F, Unit.Centimetre)
                            .Image(Resources.Logo, ImageScaling.FitArea);
                    });
            });
        }
    }

    protected virtual void AddContentColumn(TableColumnsDefinitionDescriptor columns, TableDataCell columnHeader, TableData parentTable)
    {
        // Proportional width taken from the row-0 cell; for example, widths 1 and 2 give the
        // second column twice the space of the first.
        columns.RelativeColumn(columnHeader.RelativeWidth);
    }

    protected virtual void AddRowHeaderColumn(TableColumnsDefinitionDescriptor columns, TableData parentTable)
    {
        // Against content columns of width 1, the row header takes 3.9 times their share of the
        // page width.
        columns.RelativeColumn(3.9f);
    }

    public override string GetFileName()
    {
        return _fileName;
    }

    protected virtual IContainer DefaultCellStyle(IContainer container, bool isEven)
    {
        // Even rows are light grey and odd rows white, so the body rows alternate.
        return container.Background(isEven ? Colors.Grey.Lighten3 : Colors.White).AlignMiddle();
    }

    protected virtual IContainer HeaderCellStyle(IContainer container)
    {
        return container.Border(0).AlignMiddle().AlignCenter().Background(Colors.White).DefaultTextStyle(x => x.Bold());
    }

    /// <summary>
    /// Footer cells use a darker grey and bold text to set the totals apart from the banded body
    /// rows.
    /// </summary>
    private IContainer FooterCellStyle(IContainer container)
    {
        return container.Background(Colors.Grey.Lighten1).DefaultTextStyle(x => x.Bold()).AlignMiddle();
    }

    protected virtual IContainer CellStyle(IContainer c, int row, int column)
    {
        // The row passed in is the Cells row index, so body row 1 is white, row 2 is grey, and so
        // on.
        return DefaultCellStyle(c, row % 2 == 0);
    }

    protected virtual IContainer SetAlignmentAndPadding(IContainer container, bool isRowHeader,
        ReportCellHorizontalAlignment horizontalAlignment)
    {
        // Row headers get 0.5 cm of left padding and 0.2 cm of right padding. Centred content gets
        // 0.08 cm on each side, and any other alignment gets 0.2 cm on each side.
        var leftPadding = isRowHeader ? 0.5F : (horizontalAlignment == ReportCellHorizontalAlignment.Center ? 0.08f : 0.2f);
        var rightPadding = isRowHeader ? 0.2F : (horizontalAlignment == ReportCellHorizontalAlignment.Center ? 0.08f : 0.2f);

        return container
            .AlignHorizontally(horizontalAlignment.ToHorizontalAlignment())
            .PaddingLeft(leftPadding, Unit.Centimetre)
            .PaddingRight(rightPadding, Unit.Centimetre);
    }
}
