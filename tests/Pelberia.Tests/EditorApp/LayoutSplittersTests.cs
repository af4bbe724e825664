/*
 * Drives the signed-in editor in a headless Avalonia window to check two layout rules of the main
 * window. The first test opens an edit by double-clicking its row so the bottom pane shows. It
 * then drags the rows splitter up 100 pixels and compares the layout options that
 * ILayoutOptionsRepository held before and after the drag. The stored top and bottom heights must
 * keep the same ratio as the laid-out presenters. The second test turns on both folder panes and,
 * for each of two panels, checks that the list starts at or after the folders pane's right edge.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.VisualTree;
using Pelberia.Editor;
using Pelberia.Editor.ViewModel;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Themes.Avalonia.Controls;

using static Pelberia.Tests.EditorApp.MainWindowAfterSignInTests;

namespace Pelberia.Tests.EditorApp;

// The main window's rows splitter stores the rows' heights, and the Video Assets and Tagging Templates lists stand
// beside their folders pane (each stood unjoined).
public class LayoutSplittersTests
{
    [AvaloniaFact]
    public void Dragging_the_rows_splitter_stores_the_top_pane_height()
    {
        using var editor = new SignedInEditor();
        // The first message box dialog is dismissed before anything else, so the input that
        // follows reaches the main window and not a dialog.
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        var row = RunUntil(() => editor.Text("Practice reel"))!;
        var point = row.TranslatePoint(new Point(row.Bounds.Width / 2, row.Bounds.Height / 2), editor.Window)!.Value;
        editor.Window.MouseMove(point);
        // Two down-up pairs at one point make a double click on the row; the test then waits until
        // the bottom-left group's selected panel is a DynamicPaneViewModel.
        for (var click = 0; click < 2; click++)
        {
            editor.Window.MouseDown(point, MouseButton.Left);
            editor.Window.MouseUp(point, MouseButton.Left);
        }
        RunUntil(() => ((MainWindowViewModel)editor.Window.DataContext!).BottomLeftPanelGroup.SelectedPanel as DynamicPaneViewModel);
        // Only a visible splitter with a height above zero is taken, since its centre is the point
        // the drag starts from.
        var splitter = RunUntil(() => editor.Window.GetVisualDescendants().OfType<GridSplitter>().FirstOrDefault(s => s.Name == "RowSplitter" && s.IsVisible && s.Bounds.Height > 0))!;
        // This value is read before the drag so the assertion below can show that the drag wrote a
        // new value; it is null if no options were stored yet.
        var before = DependencyResolver.Get<ILayoutOptionsRepository>().LoadLayoutOptions()?.TopPaneHeight;

        var start = splitter.TranslatePoint(new Point(splitter.Bounds.Width / 2, splitter.Bounds.Height / 2), editor.Window)!.Value;
        editor.Window.MouseMove(start);
        editor.Window.MouseDown(start, MouseButton.Left);
        // The move carries the left-button modifier so the splitter sees a drag and not a hover;
        // the -100 moves it upward.
        editor.Window.MouseMove(start + new Point(0, -100), RawInputModifiers.LeftMouseButton);
        editor.Window.MouseUp(start + new Point(0, -100), MouseButton.Left);

        var stored = DependencyResolver.Get<ILayoutOptionsRepository>().LoadLayoutOptions()!;
        Assert.NotEqual(before, stored.TopPaneHeight);
        var top = Pelberia.Client.Helper.CommonGridLength.FromString(stored.TopPaneHeight).Value;
        var bottom = Pelberia.Client.Helper.CommonGridLength.FromString(stored.BottomPaneHeight).Value;
        var topRow = editor.Window.GetVisualDescendants().OfType<ContentPresenter>().First(p => p.Name == "TopPresenter");
        var bottomRow = editor.Window.GetVisualDescendants().OfType<ContentPresenter>().First(p => p.Name == "BottomPresenter");
        // The stored lengths are compared as a ratio, not as pixels. For example, presenters 300
        // and 200 high give 1.5, and stored values of 3 and 2 pass; precision 1 rounds both sides
        // to one decimal place.
        Assert.Equal(topRow.Bounds.Height / bottomRow.Bounds.Height, top / bottom, 1);
        Assert.Empty(editor.Errors);
    }

    [AvaloniaFact]
    public void The_video_assets_and_tagging_templates_lists_stand_beside_their_folders_pane()
    {
        using var editor = new SignedInEditor();
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        viewModel.VideoAssetsPanel.LayoutOptions.IsVideoAssetsFoldersExpanded = true;
        viewModel.VideoAssetsPanel.LayoutOptions.IsTaggingTemplatesFoldersExpanded = true;
        // Both folder flags are set on the Video Assets panel's LayoutOptions, and the Tagging
        // Templates pane is expected to follow them as well.
        foreach (PanelBaseViewModel panel in new PanelBaseViewModel[] { viewModel.VideoAssetsPanel, viewModel.TaggingTemplatesPanel })
        {
            viewModel.TopLeftBottomPanelGroup.SelectedPanel = panel;
            // The pane is matched by its DataContext so that the two panels'
            // SplitFoldersAndContent panes are told apart; a latter content of zero width is
            // passed over until layout has run.
            var pane = RunUntil(() => editor.Window.GetVisualDescendants().OfType<HorizontalSplitPane>().FirstOrDefault(p =>
                p.Name == "SplitFoldersAndContent" && p.DataContext == panel && p.IsEffectivelyVisible && p.LatterContent!.Bounds.Width > 0))!;
            // The panel's type name is the assertion message, so a failure names which of the two
            // panels broke the rule.
            Assert.True(pane.LatterContent!.Bounds.X >= pane.FormerContent!.Bounds.Right, panel.GetType().Name);
        }
        Assert.Empty(editor.Errors);
    }
}
