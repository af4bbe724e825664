/*
 * Lays out a box score table whose column widths depend on the paper layout and on the size of the
 * cell grid, overriding the column and cell styling hooks of BoxScoreComposer. Below a
 * layout-specific threshold the row header and content columns get fixed widths; at or above it
 * they share the page through relative widths.
 */
using QuestPDF.Fluent;
using QuestPDF.Infrastructure;

namespace Pelberia.Client.Reporting.Generating;

public class UserTagsComposer(
    List<(string, TableData[])> editStats,
    string title,
    string fileName,
    string[] reportFooter,
    string upperLeftHeader,
    PaperLayout paperLayout)
    : BoxScoreComposer(editStats, title, fileName, reportFooter, upperLeftHeader)
{
    private readonly PaperLayout _paperLayout = paperLayout;

    protected override string ReportMiniTitle => "Custom Box Score";

    /// <summary>
    /// Portrait and any unlisted layout allow 16, and landscape allows 25.
    /// </summary>
    public static int GetMaxFixedWidthColumns(PaperLayout paperLayout)
    {
        return paperLayout switch
        {
            PaperLayout.Portrait => 16,
            PaperLayout.Landscape => 25,
            _ => 16
        };
    }

    protected override void AddRowHeaderColumn(TableColumnsDefinitionDescriptor columns, TableData parentStats)
    {
        // Compares the first dimension of the cell grid with the layout limit; for example, in
        // portrait 15 gives a 4.5 cm row header, while 16 switches to a relative width of 0.75.
        if (parentStats.Cells.GetLength(0) < GetMaxFixedWidthColumns(_paperLayout))
        {
            columns.ConstantColumn(4.5f, Unit.Centimetre);
        }
        else
        {
            columns.RelativeColumn(.75f);
        }
    }

    protected override void AddContentColumn(TableColumnsDefinitionDescriptor columns, TableDataCell columnHeader, TableData parentStats)
    {
        // Uses the same threshold as the row header, so all columns switch between fixed 1 cm and
        // relative 0.17 widths together.
        if (parentStats.Cells.GetLength(0) < GetMaxFixedWidthColumns(_paperLayout))
        {
            columns.ConstantColumn(1f, Unit.Centimetre);
        }
        else
        {
            columns.RelativeColumn(.17f);
        }
    }

    protected override IContainer HeaderCellStyle(IContainer container)
    {
        // Header text is turned left, then rotated a further 30 degrees and shifted, giving
        // slanted, bold column labels.
        return container.AlignCenter().AlignBottom().RotateLeft().Rotate(30).PaddingLeft(8)
            .TranslateY(-5)
            .DefaultTextStyle(style => style.Bold());
    }

    protected override IContainer CellStyle(IContainer c, int row, int column)
    {
        // Only first-column cells are capped at 0.5 cm high, and StopPaging keeps overflowing text
        // from continuing onto another page.
        return column == 0
            ? base.CellStyle(c, row, column).MaxHeight(.5f, Unit.Centimetre).StopPaging()
            : base.CellStyle(c, row, column);
    }
}
