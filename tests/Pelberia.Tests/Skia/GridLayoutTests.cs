/*
 * Checks two layout computations of the Skia client: a Grid's point and star sizing with spacing,
 * and TextWrapper's line breaking with given glyph widths. Each expected value comes from
 * arithmetic in the comments and can be traced by hand.
 */
using Pelberia.Client.Skia.Layout;
using SkiaSharp;
using Xunit;

namespace Pelberia.Tests.Skia;

public class GridLayoutTests
{
    [Fact]
    public void Stars_share_what_points_and_spacing_leave()
    {
        var grid = new Grid
        {
            ColumnDefinitions = [Grid.Definition.Points(40), Grid.Definition.Stars(1), Grid.Definition.Stars(3)],
            RowDefinitions = [Grid.Definition.Points(10), Grid.Definition.Stars(1)],
            ColumnSpacing = 2,
            RowSpacing = 1,
        };
        var child = new Box();
        grid.AddView(child, column: 1, row: 1, columnSpan: 2);

        // Rows work the same way: 31 - 10 - 1 = 20 high, starting at 10 + 1 = 11. The child starts
        // at x = 40 + 2 = 42 and spans 50 + 2 + 150 = 202 across both star columns.
        grid.Layout(SKRect.Create(0, 0, 244, 31));

        // 244 - 40 - 2 * 2 = 200 shared 1:3, so column 1 is 50 wide and column 2 is 150 wide.
        Assert.Equal(SKRect.Create(42, 11, 202, 20), child.LayoutFrame);
    }

    [Fact]
    public void Wrapped_text_starts_a_new_line_when_a_wide_letter_fills_the_width()
    {
        // "W" is three units wide, every other character one; the width is five.
        var result = Pelberia.Client.Skia.Utilities.TextWrapper.GetLinesOfText(
            "ab cdW e", boundWidth: 5, boundHeight: 100, glyphHeight: 1, glyphWidths: [1, 1, 1, 1, 1, 3, 1, 1]);

        // One width per character, so W at index 5 is 3. "ab cdW" would be 2 + 1 + 5 = 8 wide,
        // over 5, so it breaks after "ab". "cdW" is exactly 1 + 1 + 3 = 5, and "e" goes to a new
        // line.
        Assert.Equal(new[] { "ab", "cdW", "e" }, result.TextLines);
    }
}
