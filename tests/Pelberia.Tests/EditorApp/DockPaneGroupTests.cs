/*
 * Swaps the DataContext of the DockPaneGroup that shows the top left bottom panel group in the
 * signed-in editor. It checks that the group's Panes follow the panels of each group it is given.
 */
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Pelberia.Editor.View.Controls;
using Pelberia.Editor.ViewModel;

using static Pelberia.Tests.EditorApp.MainWindowAfterSignInTests;

namespace Pelberia.Tests.EditorApp;

// A pane area given another group of panels shows that group's panes alone, and again its own
// when it is given back.
public class DockPaneGroupTests
{
    [AvaloniaFact]
    public void A_pane_area_given_another_group_shows_only_that_groups_panes()
    {
        using var editor = new SignedInEditor();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        // The group is found by its DataContext, so exactly one DockPaneGroup may show that panel
        // group.
        var group = editor.Window.GetVisualDescendants().OfType<DockPaneGroup>().Single(g => g.DataContext == viewModel.TopLeftBottomPanelGroup);
        Assert.NotEmpty(viewModel.TopLeftBottomPanelGroup.Panels);

        group.DataContext = viewModel.TopRightPanelGroup;
        // Queued UI jobs run before Panes is read, and the panes are compared with the panels in
        // order.
        Dispatcher.UIThread.RunJobs();
        Assert.Equal(viewModel.TopRightPanelGroup.Panels, group.Panes.Select(p => p.ViewModel));

        group.DataContext = viewModel.TopLeftBottomPanelGroup;
        Dispatcher.UIThread.RunJobs();
        // Giving the original group back restores its own panes in order.
        Assert.Equal(viewModel.TopLeftBottomPanelGroup.Panels, group.Panes.Select(p => p.ViewModel));
        Assert.Empty(editor.Errors);
    }
}
