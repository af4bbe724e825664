/*
 * Builds a one-column header grid with the home team's score caption on top, a thin black divider,
 * and the away team's caption below, reading both short names from the view model once at
 * construction.
 */
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Layout.Brushes;
using SkiaSharp;

namespace Pelberia.Client.Controls.Timeline.Views;

class ScoreHeader : Grid
{
    private TimelineViewModel _dataContext;

    public ScoreHeader(TimelineViewModel dataContext)
    {
        _dataContext = dataContext;

        // Rows are defined first so the row indices 0 to 2 used when adding views match the three
        // row definitions.
        DefineLayout();
        DefineViews();
    }

    #region Private Methods

    private void DefineLayout()
    {
        ColumnDefinitions = new[] { Definition.Stars(1) };
        // Two 13-point caption rows around a 2-point divider row.
        RowDefinitions = new[] { Definition.Points(13), Definition.Points(2), Definition.Points(13) };
        RowSpacing = 0;
    }

    private void DefineViews()
    {
        int fontSize = 10;
        // If Home is null the caption reads " Score", because C# treats a null string in
        // concatenation as empty.
        AddView(
            new Padding
            {
                Child = new Label { TextSize = fontSize, Text = _dataContext.Home?.ShortName + " Score" },
                Margin = new(5, 0, 0, 0)
            },
            row: 0);
        AddView(
            new Box
            {
                Fill = new ColorBrush(SKColors.Black),
            },
            row: 1);
        // Same null handling as the home caption.
        AddView(
            new Padding
            {
                Child = new Label { TextSize = fontSize, Text = _dataContext.Away?.ShortName + " Score" },
                Margin = new(5, 0, 0, 0)
            },
            row: 2);
    }

    #endregion
}
