/*
 * Drives a signed-in editor through the Undock buttons of its side panes and checks where each
 * pane ends up. The first two tests find the button, run its command, then look the new dialog up
 * in editor.Dialogs. They check that the dialog holds the very same view model, that the pane has
 * left TopRightPanelGroup, that it reports itself undocked and that editor.Errors stayed empty.
 * The third test needs no editor: it puts HideBorderOnFullScreenBehavior on a bare Window and
 * flips WindowState. RunUntil and SignedInEditor come in through the using static of
 * MainWindowAfterSignInTests.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using Avalonia.VisualTree;
using Avalonia.Xaml.Interactivity;
using Pelberia.Editor.View.Behaviors;
using Pelberia.Editor.View.Dialogs;
using Pelberia.Editor.ViewModel;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Panels.Messaging;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Content;
using Pelberia.Themes.Avalonia.Controls;

using static Pelberia.Tests.EditorApp.MainWindowAfterSignInTests;

namespace Pelberia.Tests.EditorApp;

// The Undock buttons of the panes beside the player move the pane out of its area into a window of its own.
public class PaneUndockTests
{
    [AvaloniaFact]
    public void The_messages_panes_undock_button_moves_it_into_its_own_window()
    {
        using var editor = new SignedInEditor();
        RunUntil(() => editor.Text("Practice reel"));
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        editor.MenuItem("View", "Messages").Command!.Execute(null);
        var messages = RunUntil(() => viewModel.TopRightPanelGroup.SelectedPanel as MessagesPaneViewModel)!;
        // The button is matched both by its Command being this pane's UndockPanelCommand and by
        // IsEffectivelyVisible, so a button bound to another pane's command, or one in a hidden
        // part of the tree, is not taken.
        var undock = RunUntil(() => editor.Window.GetVisualDescendants().OfType<ImageButton>().FirstOrDefault(b => b.Command == messages.UndockPanelCommand && b.IsEffectivelyVisible))!;

        undock.Command!.Execute(null);

        var dialog = RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<CommonUndockedPanelDialogViewModel>().FirstOrDefault())!;
        Assert.Same(messages, dialog.ViewModel);
        // Checking the TopLevel of PaneControl shows that the control itself now sits in a
        // CommonUndockedDialog, not only that a dialog view model exists.
        Assert.IsType<CommonUndockedDialog>(RunUntil(() => TopLevel.GetTopLevel(dialog.PaneControl)));
        Assert.DoesNotContain(messages, viewModel.TopRightPanelGroup.Panels);
        Assert.False(messages.IsDocked);
        Assert.Empty(editor.Errors);
    }

    [AvaloniaFact]
    public void The_tagging_panes_header_undock_moves_it_into_a_template_window()
    {
        using var editor = new SignedInEditor();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        viewModel.TopLeftBottomPanelGroup.SelectedPanel = viewModel.TaggingTemplatesPanel;
        viewModel.TaggingTemplatesPanel.SelectedTemplateTableRow = RunUntil(() => viewModel.TaggingTemplatesPanel.ItemsProxy.FirstOrDefault());
        viewModel.TaggingTemplatesPanel.OpenSelectedTemplateInEditor.Execute(null);
        var pane = RunUntil(() => viewModel.TopRightPanelGroup.SelectedPanel as TaggingTemplateViewModel)!;
        var header = RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Client.Controls.Tagging.Components.Header>().FirstOrDefault())!;
        // This button is found by its "Undock" tip among the Header's logical descendants rather
        // than by its command.
        var undock = RunUntil(() => header.GetLogicalDescendants().OfType<ImageButton>().FirstOrDefault(b => (string?)ToolTip.GetTip(b) == "Undock" && b.IsVisible))!;

        undock.Command!.Execute(null);

        var dialog = RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<TaggingTemplateDialogViewModel>().FirstOrDefault())!;
        Assert.Same(pane, dialog.ViewModel);
        Assert.DoesNotContain(pane, viewModel.TopRightPanelGroup.Panels);
        // For this pane the docked state is read from its TaggingCanvas, which the test also
        // disposes at the end.
        Assert.False(pane.TaggingCanvas.IsDocked);
        Assert.Empty(editor.Errors);
        pane.TaggingCanvas.Dispose();
    }

    // The edit pane window's border (bound to the behaviour, as its markup does) goes while it is maximized and is back when restored.
    [AvaloniaFact]
    public void A_pane_windows_border_comes_back_when_it_is_restored_from_maximized()
    {
        var border = new Border { BorderThickness = new Thickness(2, 0, 2, 2) };
        var window = new Window { Content = border };
        var hide = new HideBorderOnFullScreenBehavior();
        // The assertions read the behaviour's effect off border.BorderThickness, so 2,0,2,2 going
        // to 0 when maximized and returning when Normal shows that the original value comes back,
        // not a default.
        hide.Bind(HideBorderOnFullScreenBehavior.BorderThicknessProperty, new Binding(nameof(Border.BorderThickness)) { Source = border });
        Interaction.GetBehaviors(window).Add(hide);
        window.Show();

        window.WindowState = WindowState.Maximized;
        Assert.Equal(new Thickness(0), border.BorderThickness);
        window.WindowState = WindowState.Normal;
        Assert.Equal(new Thickness(2, 0, 2, 2), border.BorderThickness);
        window.Close();
    }
}
