/*
 * A box score variant that tilts its column titles and chooses column sizing from a column-count
 * threshold set by PaperLayout. Below the threshold, columns get fixed widths: 4.5 cm for the row
 * header and 1 cm per content column. At or above it, all columns share the page proportionally.
 * Row-header body cells are also capped in height.
 */
using QuestPDF.Fluent;
using QuestPDF.Infrastructure;

namespace Pelberia.Client.Reporting.Generating;

public class UserTagsGenerator : BoxScoreGenerator
{
    private readonly PaperLayout _paperLayout;

    protected override string ReportMiniTitle => "Custom Box Score";

    public UserTagsGenerator(List<(string, TableData[])> editStats, string title, string fileName,
        string[] reportFooter, string upperLeftHeader, PaperLayout paperLayout)
        : base(editStats, title, fileName, reportFooter, upperLeftHeader)
    {
        _paperLayout = paperLayout;
    }

    /// <summary>
    /// Returns the maximum number of columns before switching to automatic widths for the layout.
    /// </summary>
    public static int GetMaxFixedWidthColumns(PaperLayout paperLayout)
    {
        // Any layout other than Landscape falls back to the portrait limit of 16.
        switch (paperLayout)
        {
            case PaperLayout.Portrait:
                return 16;
            case PaperLayout.Landscape:
                return 25;
            default:
                return 16;
        }
    }

    protected override void AddRowHeaderColumn(TableColumnsDefinitionDescriptor columns, TableData parentStats)
    {
        // The count includes the row-header column. In portrait with 10 columns the table is 4.5 +
        // 9 x 1 = 13.5 cm wide; with 20 columns the header gets 0.75 against 0.17 per content
        // column, about 4.4 times wider.
        if (parentStats.Cells.GetLength(0) < GetMaxFixedWidthColumns(_paperLayout))
        {
            columns.ConstantColumn(4.5F, Unit.Centimetre);
        }
        else
        {
            columns.RelativeColumn(0.75F);
        }
    }

    protected override void AddContentColumn(TableColumnsDefinitionDescriptor columns, TableDataCell columnHeader, TableData parentStats)
    {
        if (parentStats.Cells.GetLength(0) < GetMaxFixedWidthColumns(_paperLayout))
        {
            columns.ConstantColumn(1F, Unit.Centimetre);
        }
        else
        {
            columns.RelativeColumn(0.17F);
        }
    }

    protected override IContainer HeaderCellStyle(IContainer container)
    {
        // Turns the title a quarter turn left and then rotates it 30 degrees, with padding and an
        // upward shift, so slanted labels sit above narrow columns.
        return container
            .AlignCenter()
            .AlignBottom()
            .RotateLeft()
            .Rotate(30)
            .PaddingLeft(8, Unit.Point)
            .TranslateY(-5, Unit.Point)
            .DefaultTextStyle(x => x.Bold()); 
    }

    protected override IContainer CellStyle(IContainer c, int row, int column)
    {
        // Row-header cells are capped at 0.5 cm tall; StopPaging keeps overflowing text from being
        // continued on another page.
        if (column == 0)
        {
            return base.CellStyle(c, row, column).MaxHeight(0.5F, Unit.Centimetre).StopPaging();
        }
        
        return base.CellStyle(c, row, column);
    }
}
