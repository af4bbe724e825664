/*
 * Shows a HorizontalSplitPane in a headless window and checks that its first column takes the
 * former content's stored length. It switches to the collapsed length while that content is empty
 * and goes back when it is not.
 */
using System.Linq;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.VisualTree;
using Pelberia.Client.Helper;
using Pelberia.Themes.Avalonia.Controls;

namespace Pelberia.Tests.Editor;

public class SplitPaneTests
{
    [AvaloniaFact]
    public void A_panel_folder_pane_takes_its_stored_width_and_collapses_to_its_strip_when_empty()
    {
        var folders = new SplitPaneContent { Length = new CommonGridLength(200, false), CollapsedLength = new GridLength(15) };
        var pane = new HorizontalSplitPane { FormerContent = folders, LatterContent = new SplitPaneContent() };
        var window = new Window { Content = pane, Width = 800, Height = 400 };
        window.Show();

        // The first Grid in the visual tree is taken as the pane's layout grid, and its column 0
        // holds the former content.
        var column = pane.GetVisualDescendants().OfType<Grid>().First().ColumnDefinitions[0];
        Assert.Equal(new GridLength(200), column.Width);

        folders.IsEmpty = true;
        Assert.Equal(new GridLength(15), column.Width);

        folders.IsEmpty = false;
        Assert.Equal(new GridLength(200), column.Width);
    }
}
