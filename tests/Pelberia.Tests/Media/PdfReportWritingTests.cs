/*
 * Renders a two-section box score with ReportRendererPdf and checks the saved file is a PDF with
 * one page per section. It reads the raw bytes as text instead of parsing the PDF.
 */
using System.Text;
using System.Text.RegularExpressions;
using Pelberia.Client.Reporting.Generating;
using Pelberia.Client.Reporting.Rendering;

namespace Pelberia.Tests.Media;

// The print job saves a box score report as a PDF file, one page run per section.
public class PdfReportWritingTests
{
    /// <summary>
    /// A 2 by 3 table of centred cells with borders on every side: a header row with a blank
    /// corner, and a PTS row.
    /// </summary>
    private static TableData Stats()
    {
        TableDataCell Cell(string text) => new(text, ReportCellHorizontalAlignment.Center, ReportCellBorderStyle.AllBorders, 1);
        return new TableData { Cells = new[,] { { Cell(""), Cell("Player A"), Cell("Total") }, { Cell("PTS"), Cell("12"), Cell("12") } } };
    }

    [Fact]
    public void BoxScoreIsWrittenAsAPdfWithAPagePerSection()
    {
        var path = Path.Combine(Path.GetTempPath(), $"box-score-{Guid.NewGuid():N}.pdf");
        // Two sections, each holding one table.
        var composer = new BoxScoreComposer(
            new List<(string, TableData[])> { ("First half", new[] { Stats() }), ("Second half", new[] { Stats() }) },
            "Game", "game.pdf", new[] { "Final" }, "Home");
        try
        {
            new ReportRendererPdf(composer).Generate(path);

            // Latin1 maps each byte to exactly one character, so binary streams in the file cannot
            // break the text search.
            var text = Encoding.Latin1.GetString(File.ReadAllBytes(path));
            Assert.StartsWith("%PDF-", text);
            // Counts page objects: "/Type /Page" not followed by "s" leaves out the "/Pages" tree
            // node, so two sections must give two matches.
            Assert.Equal(2, Regex.Matches(text, @"/Type\s*/Page\b(?!s)").Count);
        }
        finally
        {
            File.Delete(path);
        }
    }
}
