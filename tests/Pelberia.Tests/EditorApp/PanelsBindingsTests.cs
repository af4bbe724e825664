/*
 * Checks what the left column's panels and an opened edit's playlist show through their bindings
 * on a signed-in editor. Each test picks a panel by setting a panel group's SelectedPanel, or
 * opens an edit, and waits for a row title from the signed-in data. It then reads tips,
 * visibility, sizes and classes off the visual tree and ends by checking that editor.Errors is
 * empty. Where a view-model change has to reach the view, Dispatcher.UIThread.RunJobs runs before
 * the next lookup.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Pelberia.Editor.ViewModel;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Themes.Avalonia.Controls;

using static Pelberia.Tests.EditorApp.MainWindowAfterSignInTests;

namespace Pelberia.Tests.EditorApp;

// What the left column's panels and an open edit's playlist bind: the delete buttons' tips, the
// tagging templates' preview of the picked template, the playlist's shot chart side bar and its chart.
public class PanelsBindingsTests
{
    /// <summary>
    /// Finds the first effectively visible ImageButton whose Data is the very object the window
    /// resolves for the "TrashBin" resource (a reference comparison), skipping any button inside a
    /// FoldersPanel, so one helper serves the Timelines, Video Assets and Tagging Templates lists.
    /// </summary>
    private static ImageButton TrashButton(SignedInEditor editor) => RunUntil(() => editor.Window.GetVisualDescendants().OfType<ImageButton>()
        .FirstOrDefault(b => b.IsEffectivelyVisible && b.Data == editor.Window.FindResource("TrashBin") && b.FindAncestorOfType<Pelberia.Editor.View.Panels.FoldersPanel>() == null))!;

    // Job 3: the Timelines list's delete button says what it does.
    [AvaloniaFact]
    public void The_timelines_delete_button_has_its_tip()
    {
        using var editor = new SignedInEditor();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        viewModel.TopLeftBottomPanelGroup.SelectedPanel = viewModel.SourceEditsPanel;
        RunUntil(() => editor.Text("Tuesday practice"));
        Assert.Equal("Delete", ToolTip.GetTip(TrashButton(editor)));
        Assert.Empty(editor.Errors);
    }

    // Job 10: the Video Assets list's delete button says what it does.
    [AvaloniaFact]
    public void The_video_assets_delete_button_has_its_tip()
    {
        using var editor = new SignedInEditor();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        viewModel.TopLeftBottomPanelGroup.SelectedPanel = viewModel.VideoAssetsPanel;
        RunUntil(() => editor.Text("Harbor City vs Bayside - wide"));
        Assert.Equal("Delete", ToolTip.GetTip(TrashButton(editor)));
        Assert.Empty(editor.Errors);
    }

    // Job 6: the Tagging Templates list's delete button has its tip, and the preview shows the picked template.
    [AvaloniaFact]
    public void The_tagging_templates_preview_shows_the_picked_template()
    {
        using var editor = new SignedInEditor();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        viewModel.TopLeftBottomPanelGroup.SelectedPanel = viewModel.TaggingTemplatesPanel;
        RunUntil(() => editor.Text("Half court offense"));
        Assert.Equal("Delete", ToolTip.GetTip(TrashButton(editor)));
        viewModel.TaggingTemplatesPanel.LayoutOptions.IsTaggingTemplatesPreviewExpanded = true;
        var preview = RunUntil(() => editor.Window.GetVisualDescendants().OfType<Expander>().FirstOrDefault(e => e.Name == "PreviewSidebar"))!;
        // Before any row is picked, the expanded preview shows only its placeholder text.
        Assert.NotNull(RunUntil(() => preview.GetVisualDescendants().OfType<TextBlock>().FirstOrDefault(t => t.Text == "Select a template to preview." && t.IsVisible)));

        viewModel.TaggingTemplatesPanel.SelectedTemplateTableRow = viewModel.TaggingTemplatesPanel.ItemsProxy.Single(r => r.Title == "Half court offense");
        // RunJobs lets the new selection reach the preview's bindings before its text blocks are
        // searched.
        Dispatcher.UIThread.RunJobs();
        Assert.NotNull(RunUntil(() => preview.GetVisualDescendants().OfType<TextBlock>().FirstOrDefault(t => t.Text == "Half court offense" && t.IsEffectivelyVisible)));
        // The created line is matched by its "Created: " prefix only, as the rest of it depends on
        // the template's data.
        Assert.Contains(preview.GetVisualDescendants().OfType<TextBlock>(), t => t.Text?.StartsWith("Created: ") == true && t.IsEffectivelyVisible);
        Assert.Empty(editor.Errors);
    }

    // Job 7: an open edit's playlist side bar follows the edit's pane layout and its shot chart.
    [AvaloniaFact]
    public void The_playlist_shot_chart_side_bar_follows_the_edits_layout()
    {
        using var editor = new SignedInEditor();
        // The first message box the signed-in editor raises is closed with GoBack before the edit
        // is opened.
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        RunUntil(() => editor.Text("Practice reel"));
        viewModel.CustomEditsPanel.SelectedItem = viewModel.CustomEditsPanel.ItemsProxy.Single(r => r.Title == "Practice reel");
        viewModel.CustomEditsPanel.OpenEditCommand.Execute(null);
        var view = RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Editor.View.Panels.PlaylistPanel>().FirstOrDefault())!;
        var playlist = Assert.IsAssignableFrom<Pelberia.Editor.ViewModel.Panels.PlaylistPanelViewModel>(view.DataContext);
        var sidebar = view.GetVisualDescendants().OfType<SplitPaneContent>().Single(p => p.Name == "SplitFoldersAndContentLaterContent");
        // Until IsPaneExpanded is set, the split's later content is empty; setting it and running
        // jobs fills it, with Length taken from the layout's PaneWidth.
        Assert.True(sidebar.IsEmpty);

        playlist.LayoutOptions.IsPaneExpanded = true;
        Dispatcher.UIThread.RunJobs();
        Assert.False(sidebar.IsEmpty);
        Assert.Equal(playlist.LayoutOptions.PaneWidth, sidebar.Length);
        var expander = view.GetVisualDescendants().OfType<Expander>().Single(e => e.Name == "ShotChartSidebar");
        Assert.True(expander.IsExpanded);
        // Both checks compare against the shot chart model's own values, so they hold whichever
        // sport or attention state the sample edit has.
        Assert.Equal(playlist.ShotChart.IsSupportedSport, expander.IsEnabled);
        Assert.Equal(playlist.ShotChart.IsAttention, expander.Classes.Contains("Attention"));
        // The side bar's presenter draws the playlist's shot chart through a ShotChartView, as the Sequencer's does.
        var presenter = expander.GetVisualDescendants().OfType<Pelberia.Editor.View.Controls.ShotChartPresenter>().Single();
        // View is a non-public property declared on BitmapViewPresenter, so it is looked up by
        // reflection on that base type with NonPublic and Instance flags and then read from the
        // ShotChartPresenter.
        var chart = typeof(Pelberia.Client.Controls.Avalonia.BitmapViewPresenter).GetProperty("View", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.GetValue(presenter);
        Assert.Same(playlist.ShotChart, Assert.IsType<Pelberia.Client.Controls.ShotChart.ShotChartView>(chart).ViewModel);
        Assert.Empty(editor.Errors);
    }
}
