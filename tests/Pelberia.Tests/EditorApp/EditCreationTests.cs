using Pelberia.Editor;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.ViewModel;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.ViewModel.ViewModel.Dialogs;
using Avalonia.Headless.XUnit;
using Avalonia.VisualTree;

using static Pelberia.Tests.EditorApp.MainWindowAfterSignInTests;

namespace Pelberia.Tests.EditorApp;

// New edits as the File menu makes them, in the signed-in main window.
public class EditCreationTests
{
    [AvaloniaFact]
    public void File_new_custom_edit_asks_a_name_refuses_an_empty_one_and_opens_the_named_edit_where_chosen()
    {
        using var editor = new SignedInEditor();
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        RunUntil(() => editor.Text("Practice reel"));
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;

        // File > New > Custom edit.
        DependencyResolver.Container.GetService<AppMenuViewModel>().FileCreateCustomEditCommand.Execute(null);

        var dialog = RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<EnterEditNameViewModel>().FirstOrDefault())!;
        Assert.True(dialog.IsOpenToVisible);
        Assert.False(dialog.AcceptCommand.CanExecute(null));
        dialog.Name = "Zone press";
        dialog.SetSelectedPlacementCommand.Execute(PanelPlacement.BottomLeft).Subscribe();
        Assert.True(dialog.AcceptCommand.CanExecute(null));
        dialog.AcceptCommand.Execute(null);

        var pane = RunUntil(() => viewModel.BottomLeftPanelGroup.SelectedPanel as DynamicPaneViewModel);
        Assert.Equal("Zone press", pane!.Header.Title);
        Assert.Empty(editor.Errors);
    }
}

// A live capture from the Vid SDK tool's stand-in camera, started by File > New > Live capture.
public class LiveCaptureTests
{
    [AvaloniaFact]
    public void A_live_capture_records_from_the_stand_in_camera_and_opens_its_timeline_until_its_video_assets_row_stops_it()
    {
        using var editor = new SignedInEditor();
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        ((Pelberia.Data.Authentication.LoginTokenSet)DependencyResolver.Get<Pelberia.Data.IUserContext>().Current.Tokens).AccessTokenExpiresAt = DateTimeOffset.UtcNow.AddHours(1);
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        RunUntil(() => DependencyResolver.Container.GetService<AppMenuViewModel>().FileCreateLiveCaptureEditCommand is { } c && c.CanExecute(null) ? c : null)!.Execute(null);

        var dialog = RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<CreateLiveCaptureEditDialogViewModel>().FirstOrDefault(d => d.SelectedIngestionSource != null))!;
        Assert.Equal("Stand-in camera", dialog.SelectedIngestionSource.Name);
        dialog.VideoName = "Court cam";
        dialog.DoUploadToCloud = false;
        Assert.False(dialog.AcceptCommand.CanExecute(null));
        dialog.EditName = "Court cam edit";
        dialog.AcceptCommand.Execute(null);

        // The capture connects once its second segment is written, and its timeline opens.
        var pane = RunUntil(() => viewModel.BottomLeftPanelGroup.Panels.OfType<DynamicPaneViewModel>().FirstOrDefault(p => p.Header.Title == "Court cam edit"));
        Assert.NotNull(pane);
        var captures = DependencyResolver.Container.GetService<Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.LiveCapture.ILiveCaptureStateService>();
        Assert.True(captures.IsLiveCaptureRunning);
        var asset = viewModel.VideoAssetsPanel.ItemsProxy.Single(a => a.Name == "Court cam");

        // The Video Assets row shows the running capture with its Stop button, which stops it.
        viewModel.TopLeftBottomPanelGroup.SelectedPanel = viewModel.VideoAssetsPanel;
        var stop = RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Themes.Avalonia.Controls.ImageButton>()
            .FirstOrDefault(b => b.DataContext is Pelberia.Editor.Infrastructure.SourceManager.Mvvm.ViewModel.AssetOperationViewModel { IsPauseSupported: true } && b.IsEffectivelyVisible && (string?)Avalonia.Controls.ToolTip.GetTip(b) == "Stop"))!;
        stop.Command!.Execute(null);
        RunUntil(() => !captures.IsLiveCaptureRunning ? captures : null);
        var playlist = DependencyResolver.Container.GetService<Pelberia.Client.Media.Core.Lookup.ILocalStoragePathBuilderFactory>().Create(true).GetMasterPlaylistPath(asset.AssetId);
        Assert.Contains("#EXT-X-ENDLIST", File.ReadAllText(Path.Combine(Path.GetDirectoryName(playlist)!, "index.m3u8")));
        Assert.Empty(editor.Errors);
    }
}

// An open edit's Timeline view, as its view tab shows it.
public class EditTimelineViewTests
{
    [AvaloniaFact]
    public void The_timeline_tab_of_an_open_edit_shows_its_timeline_with_the_clips_row()
    {
        using var editor = new SignedInEditor();
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        RunUntil(() => editor.Text("Practice reel"));
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        DependencyResolver.Container.GetService<Pelberia.Editor.Infrastructure.Events.IEventManager>().GetEvent<OpenOrFocusEditEvent>()
            .Publish(new OpenOrFocusEditEventArgs("edit1", null, false, Pelberia.Editor.Model.PlaylistOpeningModes.None));
        var pane = RunUntil(() => viewModel.BottomLeftPanelGroup.SelectedPanel as DynamicPaneViewModel is { IsInitialized: true } p ? p : null)!;

        pane.View = pane.Views.First(v => v.ViewType == PresentationViewType.Timeline);

        var view = RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Editor.View.Panels.TimelinePanel>().FirstOrDefault())!;
        var timeline = ((TimelineContentViewViewModel)view.DataContext!).TimelinePanel.Timeline;
        var row = RunUntil(() => timeline.Rows.FirstOrDefault())!;

        // A right click on the row's name opens the row's menu: the row is drawn where the timeline lays it out.
        var presenter = view.GetVisualDescendants().OfType<Pelberia.Editor.View.Controls.TimelinePresenter>().Single();
        var rightClick = new Pelberia.Client.Skia.Interfaces.MouseEventData(new SkiaSharp.SKPoint(100, (float)timeline.HeaderHeight + 10), button: Pelberia.Client.Skia.Interfaces.MouseButton.Right);
        object? hit = null;
        Assert.NotNull(RunUntil(() => presenter.ContextMenuProvider.ShouldOpenMenuOnRightClick(rightClick, out hit) ? hit : null));
        Assert.Same(row, hit);
        Assert.Empty(editor.Errors);
    }
}

// An open edit's Matrix view and its CSV export.
public class EditMatrixViewTests
{
    [AvaloniaFact]
    public void The_matrix_tab_shows_the_matrix_and_its_csv_export_writes_the_file()
    {
        using var editor = new SignedInEditor();
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        RunUntil(() => editor.Text("Practice reel"));
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        DependencyResolver.Container.GetService<Pelberia.Editor.Infrastructure.Events.IEventManager>().GetEvent<OpenOrFocusEditEvent>()
            .Publish(new OpenOrFocusEditEventArgs("edit1", null, false, Pelberia.Editor.Model.PlaylistOpeningModes.None));
        var pane = RunUntil(() => viewModel.BottomLeftPanelGroup.SelectedPanel as DynamicPaneViewModel is { IsInitialized: true } p ? p : null)!;

        pane.View = pane.Views.First(v => v.ViewType == PresentationViewType.Matrix);

        var view = RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Editor.View.Panels.MatrixPanel>().FirstOrDefault())!;
        var matrix = ((MatrixContentViewViewModel)view.DataContext!).MatrixPanel;
        matrix.ExportMatrixCsvCommand.Execute(null);
        var root = DependencyResolver.Container.GetService<Pelberia.Editor.Services.Interfaces.IStorageLocator>().VendorRoot;
        Assert.NotNull(RunUntil(() => Directory.GetFiles(root, "Practice reel*.csv", SearchOption.AllDirectories).FirstOrDefault()));
        Assert.Empty(editor.Errors);
    }
}
