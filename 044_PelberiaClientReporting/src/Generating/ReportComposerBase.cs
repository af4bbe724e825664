/*
 * Provides the shared base for QuestPDF report documents, holding page size, orientation and title
 * settings along with reusable page setup, header, footer and cell styling steps. Subclasses
 * implement Compose and GetFileName and are expected to call these protected helpers while
 * composing each page. ReportExtensions turns the report's own alignment and border enums into
 * QuestPDF container calls, which SetAlignmentAndPadding and table cell code depend on.
 */
namespace Pelberia.Client.Reporting.Generating;

using System;

using global::Pelberia.Client.Reporting.Assets;
using global::Pelberia.Client.Reporting.Extensions;

using QuestPDF;
using QuestPDF.Drawing;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

/// <summary>
/// Combines QuestPDF's document contract with the naming and page-layout settings a report caller
/// sets before generating.
/// </summary>
public interface IReportComposerBase : IDocument
{
    string GetFileName();

    string Title { get; set; }

    PageSize PaperSize { get; set; }

    bool IsLandscape { get; set; }
}

public abstract class ReportComposerBase : IReportComposerBase
{
    public abstract void Compose(IDocumentContainer container);

    public abstract string GetFileName();

    /// <summary>
    /// Starts from QuestPDF's default metadata and only changes RasterDpi to 96, which sets the
    /// pixel density used when pages are rasterised to images.
    /// </summary>
    public DocumentMetadata GetMetadata()
    {
        var metadata = DocumentMetadata.Default;
        metadata.RasterDpi = 96;

        return metadata;
    }

    public string Title { get; set; }

    public PageSize PaperSize { get; set; } = PageSizes.A4;

    public bool IsLandscape { get; set; }

    protected virtual void SetPageProperties(PageDescriptor page)
    {
        // Landscape() swaps the page's width and height, so an A4 report becomes 297 by 210 mm
        // when IsLandscape is set.
        page.Size(
            IsLandscape
                ? this.PaperSize.Landscape()
                : this.PaperSize);
        page.PageColor("#ffffff");
        page.Margin(10, Unit.Millimetre);
        // The Arial and Segoe UI Emoji fallbacks are added only if those families are installed,
        // because TryFontFamily leaves the style untouched otherwise.
        page.DefaultTextStyle(
            x => x
                .FontSize(9)
                .Fallback(t1 => t1
                    .TryFontFamily("Arial")
                    .Fallback(t2 => t2.TryFontFamily("Segoe UI Emoji"))));

        // This is a static QuestPDF setting that affects every document in the process, and it is
        // reassigned each time page properties are set; turning it off stops QuestPDF from
        // rejecting text containing glyphs no configured font can draw.
        Settings.CheckIfAllTextGlyphsAreAvailable = false;
    }

    /// <summary>
    /// Single-column table, so only column 1 exists; the upper left header shares row 1, column 1
    /// with the mini title and printed date, aligned left.
    /// </summary>
    protected virtual void AddPageHeader(
        PageDescriptor page,
        string title,
        string miniTitle,
        string upperLeftHeader)
    {
        page.Header()
            .PaddingBottom(5, Unit.Millimetre)
            .Table(
                table =>
                {
                    table.ColumnsDefinition(
                        columns =>
                        {
                            columns.RelativeColumn();
                        });

                    table.Cell()
                        .Row(1)
                        .Column(1)
                        .AlignCenter()
                        .Text(miniTitle)
                        .FontSize(8);

                    // Read once, so the printed date and time come from the same instant; both are
                    // formatted with the current culture's short patterns.
                    var now = DateTime.Now;

                    table.Cell()
                        .Row(1)
                        .Column(1)
                        .AlignRight()
                        .Text($"Date Printed: {now.ToShortDateString()}, {now.ToShortTimeString()}")
                        .FontSize(8);

                    table.Cell()
                        .Row(1)
                        .Column(1)
                        .AlignLeft()
                        .Text(upperLeftHeader)
                        .FontSize(8);

                    // Only the title sits on row 2, so the header is two rows tall, with the three
                    // small labels overlapping on row 1.
                    table.Cell()
                        .Row(2)
                        .Column(1)
                        .AlignCenter()
                        .Text(title)
                        .FontSize(12)
                        .Bold();
                });
    }

    protected virtual void AddPageFooter(PageDescriptor page)
    {
        page.Footer()
            .BorderTop(1, Unit.Point)
            .BorderColor("#000000")
            .PaddingTop(5, Unit.Millimetre)
            .Row(
                row =>
                {
                    row.RelativeItem()
                        .AlignLeft()
                        .AlignMiddle()
                        .Text(
                            text =>
                            {
                                // CurrentPageNumber and TotalPages are filled in by QuestPDF at
                                // render time, giving text such as "Page 3 / 12".
                                text.Span("Page ");
                                text.CurrentPageNumber();
                                text.Span(" / ");
                                text.TotalPages();
                            });

                    // The logo is capped at 5 cm wide and FitArea scales it to fit that space
                    // while keeping its proportions.
                    row.RelativeItem()
                        .AlignRight()
                        .Width(5, Unit.Centimetre)
                        .Image(
                            Resources.Logo,
                            ImageScaling.FitArea);
                });
    }

    protected virtual IContainer SetAlignmentAndPadding(
        IContainer container,
        bool isRowHeader,
        ReportCellHorizontalAlignment horizontalAlignment)
    {
        // Ordinary cells get 0.2 cm on each side; row headers instead get 0.5 cm left and 0.2 cm
        // right whatever their alignment, and centred non-header cells get a tighter 0.08 cm each
        // side.
        var leftPadding = 0.2f;
        var rightPadding = 0.2f;

        if (isRowHeader)
        {
            leftPadding = 0.5f;
            rightPadding = 0.2f;
        }
        else if (horizontalAlignment == ReportCellHorizontalAlignment.Center)
        {
            leftPadding = 0.08f;
            rightPadding = 0.08f;
        }

        // CenterWithDecimalAlignment is not matched by the Center branch above, so such cells keep
        // the 0.2 cm padding and are right aligned via ToHorizontalAlignment.
        return container
            .AlignHorizontally(horizontalAlignment.ToHorizontalAlignment())
            .PaddingLeft(leftPadding, Unit.Centimetre)
            .PaddingRight(rightPadding, Unit.Centimetre);
    }
}

/// <summary>
/// Converts the report enums into QuestPDF alignment and border calls used by the composers' cell
/// styling.
/// </summary>
internal static class ReportExtensions
{
    public static IContainer AlignHorizontally(
        this IContainer container,
        HorizontalAlignment horizontalAlignment)
    {
        // Any value other than Left, Center or Right throws ArgumentOutOfRangeException.
        return horizontalAlignment switch
        {
            HorizontalAlignment.Left => container.AlignLeft(),
            HorizontalAlignment.Center => container.AlignCenter(),
            HorizontalAlignment.Right => container.AlignRight(),
            _ => throw new ArgumentOutOfRangeException(nameof(horizontalAlignment), horizontalAlignment, null),
        };
    }

    /// <summary>
    /// Each side is drawn only when its Border flag is set, and its Bold flag only thickens it from
    /// 0.5 to 1.5; for example LeftBorder plus BoldLeft plus TopBorder gives a 1.5 left edge and a
    /// 0.5 top edge, while BoldLeft alone draws nothing.
    /// </summary>
    public static IContainer SetTableCellBorder(this IContainer container, ReportCellBorderStyle cellBorderStyle)
    {
        // The colour is set before any side so every drawn border uses black.
        container = container
            .BorderColor("#000000");

        if (cellBorderStyle.HasFlag(ReportCellBorderStyle.LeftBorder))
        {
            container = container
                .BorderLeft(cellBorderStyle.HasFlag(ReportCellBorderStyle.BoldLeft) ? 1.5f : 0.5f);
        }

        if (cellBorderStyle.HasFlag(ReportCellBorderStyle.RightBorder))
        {
            container = container
                .BorderRight(cellBorderStyle.HasFlag(ReportCellBorderStyle.BoldRight) ? 1.5f : 0.5f);
        }

        if (cellBorderStyle.HasFlag(ReportCellBorderStyle.TopBorder))
        {
            container = container
                .BorderTop(cellBorderStyle.HasFlag(ReportCellBorderStyle.BoldTop) ? 1.5f : 0.5f);
        }

        if (cellBorderStyle.HasFlag(ReportCellBorderStyle.BottomBorder))
        {
            container = container
                .BorderBottom(cellBorderStyle.HasFlag(ReportCellBorderStyle.BoldBottom) ? 1.5f : 0.5f);
        }

        return container;
    }

    /// <summary>
    /// CenterWithDecimalAlignment maps to Right, so decimal-aligned values line up on their right
    /// edge; unknown values throw.
    /// </summary>
    public static HorizontalAlignment ToHorizontalAlignment(this ReportCellHorizontalAlignment alignment)
    {
        return alignment switch
        {
            ReportCellHorizontalAlignment.Left => HorizontalAlignment.Left,
            ReportCellHorizontalAlignment.Right => HorizontalAlignment.Right,
            ReportCellHorizontalAlignment.Center => HorizontalAlignment.Center,
            ReportCellHorizontalAlignment.CenterWithDecimalAlignment => HorizontalAlignment.Right,
            _ => throw new ArgumentOutOfRangeException(nameof(alignment), alignment, null),
        };
    }
}
