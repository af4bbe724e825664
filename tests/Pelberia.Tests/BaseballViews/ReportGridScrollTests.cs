/*
 * Builds a grid with one frozen column and eight 150-wide columns in a themed 500-wide window. It
 * scrolls the grid's inner scroll viewer 200 to the side, then compares each header cell's x with
 * the x of the body cells.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Pelberia.Controls;
using DataGridCell = Pelberia.Controls.DataGridCell;
using DataGridColumn = Pelberia.Controls.DataGridColumn;
using DataGridRow = Pelberia.Controls.DataGridRow;

namespace Pelberia.Tests.BaseballViews;

// The data panel's report grids (047's DataGrid in the app's theme, e.g. Basic Stats and Stolen Bases) scroll sideways
// as one: the rows' cells stay under their headers and the frozen column stays in place.
public class ReportGridScrollTests
{
    [AvaloniaFact]
    public void Scrolled_sideways_the_rows_stay_under_their_header()
    {
        var grid = new Pelberia.Controls.DataGrid { FrozenColumnCount = 1, ItemsSource = new[] { "Overall", "Fastball" } };
        // The columns total 8 × 150 = 1200, wider than the 500 window, so a 200 offset can scroll.
        for (var i = 0; i < 8; i++)
            grid.Columns.Add(new DataGridColumn { Header = $"Column {i}", Width = new GridLength(150) });
        var window = new Window { Width = 500, Height = 300 };
        window.Styles.Add(new Avalonia.Themes.Fluent.FluentTheme());
        // The app theme supplies the grid's template with PART_ScrollViewer; if none exists, the
        // Single call below throws.
        window.Styles.Add(new StyleInclude(new Uri("avares://Pelberia/")) { Source = new Uri("avares://Pelberia/087_PelberiaBaseballApp/src/Styles/DefaultTheme.axaml") });
        window.Content = grid;
        window.Show();
        Dispatcher.UIThread.RunJobs();

        grid.GetVisualDescendants().OfType<ScrollViewer>().Single(s => s.Name == "PART_ScrollViewer").Offset = new Vector(200, 0);
        // Jobs and layout run so the new offset reaches the arranged cell positions before they
        // are measured.
        Dispatcher.UIThread.RunJobs();
        window.UpdateLayout();

        // X is taken relative to the grid, so header and body cells share one frame.
        double X(DataGridCell cell) => cell.TranslatePoint(default, grid)!.Value.X;
        var cells = grid.GetVisualDescendants().OfType<DataGridCell>().ToArray();
        var headers = cells.Where(c => c.FindAncestorOfType<DataGridHeaderRow>() is not null).Select(X).ToArray();
        // Header row types are excluded, and eight body cells are kept, as many as there are
        // columns.
        var row = cells.Where(c => c.FindAncestorOfType<DataGridRow>() is { } r && r is not DataGridHeaderRow and not DataGridHeaderRowEx).Take(8).Select(X).ToArray();
        window.Close();

        Assert.Equal(8, headers.Length);
        // Arrays compare element by element, so every cell, the frozen one included, must sit
        // exactly under its header.
        Assert.Equal(headers, row);
    }
}
