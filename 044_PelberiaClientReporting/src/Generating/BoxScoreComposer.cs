/*
 * Builds a box score PDF with QuestPDF on the composer base. Each entry of EditStats becomes its
 * own page run: the base's page setup, a header made from the entry's title, ReportMiniTitle and
 * the upper-left text, a column of tables 10 mm apart, and the base's footer. ComposeTable turns
 * each TableData grid into a QuestPDF table with a header row, striped body rows and a totals row.
 * The protected virtual members let derived composers change column widths and cell styles without
 * touching the layout loop.
 */
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace Pelberia.Client.Reporting.Generating;

/// <summary>
/// The box score document on the composer base: one page run per section, with the base's page
/// setup, header and footer, and one table per stats block (header row, body rows, totals row).
/// </summary>
public class BoxScoreComposer : ReportComposerBase
{
    private readonly string _fileName;
    private readonly string[] _reportFooter;
    private readonly string _upperLeftHeader;

    /// <summary>
    /// Each tuple is one section: Item1 is the title handed to the page header, and Item2 holds the
    /// tables printed in order under it.
    /// </summary>
    public List<(string, TableData[])> EditStats { get; }

    /// <summary>
    /// Derived composers override this to change the small title shown in every page header.
    /// </summary>
    protected virtual string ReportMiniTitle => "Box Score";

    public BoxScoreComposer(List<(string, TableData[])> editStats, string title, string fileName, string[] reportFooter,
        string upperLeftHeader)
    {
        EditStats = editStats;
        Title = title;
        _fileName = fileName;
        _reportFooter = reportFooter;
        _upperLeftHeader = upperLeftHeader;
    }

    public override string GetFileName() => _fileName;

    public override void Compose(IDocumentContainer container)
    {
        foreach (var editStats in EditStats)
        {
            // A separate container.Page per section makes every section start on a fresh page.
            container.Page(page =>
            {
                SetPageProperties(page);
                AddPageHeader(page, editStats.Item1, ReportMiniTitle, _upperLeftHeader);

                page.Content().Column(column =>
                {
                    column.Spacing(10, Unit.Millimetre);
                    foreach (var stats in editStats.Item2)
                    {
                        column.Item().Table(table => ComposeTable(table, stats));
                    }

                    // The closing notes print once, under the last section.
                    if ((_reportFooter?.Any() ?? false) && EditStats.IndexOf(editStats) == EditStats.Count - 1)
                    {
                        // The footer lines are joined with newlines into one bold 12-point text
                        // block.
                        column.Item().Text(string.Join(Environment.NewLine, _reportFooter)).FontSize(12).Bold();
                    }
                });

                AddPageFooter(page);
            });
        }
    }

    /// <summary>
    /// Cells is indexed [column, row]: row 0 is the header, the last row the totals footer.
    /// </summary>
    private void ComposeTable(TableDescriptor table, TableData stats)
    {
        // Cells is [column, row], so dimension 1 counts rows and dimension 0 counts columns. For
        // example, a 5 by 4 grid gives width 5 and height 4: row 0 is the header, rows 1 and 2 are
        // the body, and row 3 is the totals.
        var height = stats.Cells.GetUpperBound(1) + 1;
        var width = stats.Cells.GetUpperBound(0) + 1;

        table.ColumnsDefinition(columns =>
        {
            // Column 0 holds the row labels. Every other column takes its relative width from its
            // header cell in row 0.
            AddRowHeaderColumn(columns, stats);
            for (var x = 1; x < width; x++)
            {
                AddContentColumn(columns, stats.Cells[x, 0], stats);
            }
        });

        table.Header(header =>
        {
            // An empty cell over the row-label column keeps the header labels lined up with their
            // data columns.
            header.Cell();
            for (var x = 1; x < width; x++)
            {
                header.Cell().Element(HeaderCellStyle).Text(stats.Cells[x, 0]?.Content);
            }
        });

        // Rows 1 to height - 2 skip the header and the totals row. A grid with only two rows has
        // no body rows.
        for (var y = 1; y < height - 1; y++)
        {
            for (var x = 0; x < width; x++)
            {
                var data = stats.Cells[x, y];
                // The row index y drives the striping: rows 2 and 4 get the grey background, rows
                // 1 and 3 stay white.
                table.Cell()
                    .SetTableCellBorder(data.BorderStyle)
                    .Element(c => CellStyle(c, y, x))
                    .Element(c => SetAlignmentAndPadding(c, x == 0, data.ContentAlignment))
                    .Text(data.Content);
            }
        }

        // A QuestPDF table footer repeats on each page the table spans, just as the header does.
        table.Footer(footer =>
        {
            for (var x = 0; x < width; x++)
            {
                // The totals come from the last row, the same index that GetUpperBound(1) gives.
                var data = stats.Cells[x, stats.Cells.GetUpperBound(1)];
                footer.Cell()
                    .SetTableCellBorder(data.BorderStyle)
                    .Element(FooterCellStyle)
                    .Element(c => SetAlignmentAndPadding(c, x == 0, data.ContentAlignment))
                    .Text(data.Content);
            }
        });
    }

    protected virtual void AddContentColumn(TableColumnsDefinitionDescriptor columns, TableDataCell columnHeader, TableData parentTable)
    {
        columns.RelativeColumn(columnHeader.RelativeWidth);
    }

    protected virtual void AddRowHeaderColumn(TableColumnsDefinitionDescriptor columns, TableData parentTable)
    {
        columns.RelativeColumn(3.9f);
    }

    protected virtual IContainer DefaultCellStyle(IContainer container, bool isEven)
    {
        return container.Background(isEven ? Colors.Grey.Lighten3 : Colors.White).AlignMiddle();
    }

    protected virtual IContainer HeaderCellStyle(IContainer container)
    {
        return container.Border(0).AlignMiddle().AlignCenter().Background(Colors.White).DefaultTextStyle(x => x.Bold());
    }

    private IContainer FooterCellStyle(IContainer container)
    {
        return container.Background(Colors.Grey.Lighten1).DefaultTextStyle(x => x.Bold()).AlignMiddle();
    }

    protected virtual IContainer CellStyle(IContainer c, int row, int column)
    {
        // With row % 2 == 0 as isEven, DefaultCellStyle paints even rows Grey.Lighten3.
        return DefaultCellStyle(c, row % 2 == 0);
    }
}
