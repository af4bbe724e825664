/*
 * Builds a one-table box score report and opens it in the print preview view model. It then checks
 * the preview's single page image before and after the layout is switched to landscape. The page
 * size is read straight from the image's PNG header, so no image library is needed.
 */
using Pelberia.Client.Reporting;
using Pelberia.Client.Reporting.Generating;
using Pelberia.Client.Reporting.ViewModels;

namespace Pelberia.Tests.EditorApp;

// The print preview shows the report's pages as laid out for the chosen paper and layout.
public class ReportPreviewTests
{
    private static BoxScoreComposer Report()
    {
        TableDataCell Cell(string text) => new(text, ReportCellHorizontalAlignment.Center, ReportCellBorderStyle.AllBorders, 1);
        var stats = new TableData { Cells = new[,] { { Cell(""), Cell("Player A") }, { Cell("PTS"), Cell("12") } } };
        return new BoxScoreComposer(new List<(string, TableData[])> { ("Game", new[] { stats }) }, "Game", "game.pdf", new[] { "Final" }, "Home");
    }

    /// <summary>
    /// Reads width and height from the PNG IHDR chunk, which follows the 8-byte signature and the
    /// chunk's 4-byte length and 4-byte type, so width sits at offset 16 and height at 20, each as
    /// a big-endian 32-bit value.
    /// </summary>
    private static (int Width, int Height) PageSize(Stream png)
    {
        var header = new byte[24];
        // Rewinds first, since the preview may already have read the stream; ReadExactly throws if
        // fewer than 24 bytes remain.
        png.Position = 0;
        png.ReadExactly(header);
        int Read(int at) => header[at] << 24 | header[at + 1] << 16 | header[at + 2] << 8 | header[at + 3];
        return (Read(16), Read(20));
    }

    [Fact]
    public void Choosing_landscape_turns_the_report_and_renders_its_pages_again_across()
    {
        var report = Report();
        using var preview = new ReportPreviewViewModel(report);
        var portrait = PageSize(preview.StreamContainers.Single().Stream);

        preview.SelectedPaperLayout = PaperLayout.Landscape;

        var landscape = PageSize(preview.StreamContainers.Single().Stream);
        Assert.True(report.IsLandscape);
        Assert.True(portrait.Width < portrait.Height);
        Assert.True(landscape.Width > landscape.Height);
    }
}
