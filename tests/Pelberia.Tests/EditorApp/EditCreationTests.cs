using System.Reactive.Linq;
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

    // Create Edit With Selected Videos (the Video Assets tab's header button) opens a new timeline over the picked videos
    // as the panel asks for it; its Timeline view lays out without error (the edit was made without segments and
    // bookmarks, which the view's segment and bookmark lines read).
    [AvaloniaFact]
    public void A_timeline_made_with_the_selected_videos_opens_its_timeline_view()
    {
        using var editor = new SignedInEditor();
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        RunUntil(() => editor.Text("Practice reel"));
        ((Pelberia.Data.Authentication.LoginTokenSet)DependencyResolver.Get<Pelberia.Data.IUserContext>().Current.Tokens).AccessTokenExpiresAt = DateTimeOffset.UtcNow.AddHours(1);
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        var reference = new Pelberia.Editor.Model.TeamSourceEditReference
        {
            Title = "Court view", SportId = "basketball", AssetIds = ["asset1"], PlaylistType = new Pelberia.Editor.Model.TeamSourceEditPlaylistType()
        };
        DependencyResolver.Container.GetService<Pelberia.Editor.Infrastructure.Events.IEventManager>().GetEvent<OpenEditEvent>()
            .Publish(new OpenEditEventArgs(reference, new Pelberia.Editor.Model.TeamSourceEditFilterReference("Court view") { AutoPlay = false }, PanelPlacement.BottomLeft));

        var pane = RunUntil(() => viewModel.BottomLeftPanelGroup.SelectedPanel as DynamicPaneViewModel is { IsInitialized: true } p ? p : null);
        Assert.Equal("Court view", pane!.Header.Title);
        Assert.NotNull(pane.Edit.Data.Segments);
        Assert.NotNull(pane.Edit.Data.Bookmarks);
        pane.View = pane.Views.First(v => v.ViewType == PresentationViewType.Timeline);
        var until = DateTime.UtcNow.AddSeconds(3);
        RunUntil(() => DateTime.UtcNow > until || editor.Errors.Count > 0 ? editor : null);
        Assert.Empty(editor.Errors);
    }
}

// A live capture from the Vid SDK tool's stand-in camera, started by File > New > Live capture. With Upload Now its
// playlists and segments go up as they are written (the asset upload service a local listener here, keeping each
// file's latest bytes by its path), and once Stop ends the recording the upload completes.
public class LiveCaptureTests
{
    [AvaloniaFact]
    public void A_live_capture_records_from_the_stand_in_camera_and_opens_its_timeline_until_its_video_assets_row_stops_it()
    {
        var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        probe.Start();
        var root = $"http://localhost:{((System.Net.IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();
        var paths = new System.Collections.Concurrent.ConcurrentDictionary<string, string>();
        var stored = new System.Collections.Concurrent.ConcurrentDictionary<string, string>();
        using var listener = new System.Net.HttpListener();
        listener.Prefixes.Add(root);
        listener.Start();
        _ = Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                System.Net.HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch { return; }
                var path = context.Request.Url!.AbsolutePath;
                var body = new MemoryStream();
                await context.Request.InputStream.CopyToAsync(body);
                var reply = "{\"id\":\"u1\"}";
                if (path == "/api/v3/upload/u1/files")
                {
                    var id = $"f{paths.Count}";
                    paths[id] = System.Text.Json.JsonDocument.Parse(body.ToArray()).RootElement.GetProperty("relativeFilePath").GetString()!;
                    reply = $"{{\"id\":\"{id}\",\"preSignedUrl\":\"{root}s3/{id}\"}}";
                }
                else if (path.StartsWith("/s3/"))
                {
                    stored[paths[path[4..]]] = System.Text.Encoding.UTF8.GetString(body.ToArray());
                    context.Response.Headers["ETag"] = $"\"{path[4..]}\"";
                    context.Response.Headers["x-amz-checksum-crc32c"] = context.Request.Headers["x-amz-checksum-crc32c"];
                }
                await context.Response.OutputStream.WriteAsync(System.Text.Encoding.UTF8.GetBytes(reply));
                context.Response.Close();
            }
        });
        using var editor = new SignedInEditor(container =>
            container.GetService<Pelberia.Asset.UploadService.Client.UploadManagerOptions>().UploadApi.Url = root);
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        ((Pelberia.Data.Authentication.LoginTokenSet)DependencyResolver.Get<Pelberia.Data.IUserContext>().Current.Tokens).AccessTokenExpiresAt = DateTimeOffset.UtcNow.AddHours(1);
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        RunUntil(() => DependencyResolver.Container.GetService<AppMenuViewModel>().FileCreateLiveCaptureEditCommand is { } c && c.CanExecute(null) ? c : null)!.Execute(null);

        var dialog = RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<CreateLiveCaptureEditDialogViewModel>().FirstOrDefault(d => d.SelectedIngestionSource != null))!;
        Assert.Equal("Stand-in camera", dialog.SelectedIngestionSource.Name);
        dialog.VideoName = "Court cam";
        dialog.DoUploadToCloud = true;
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
        // The master playlist sent names its rendition, and the upload completes with the ended playlist.
        Assert.NotNull(RunUntil(() => asset.Model.Uploaded ? asset : null));
        Assert.Contains("index.m3u8", stored["hls/master.m3u8"]);
        Assert.Contains("#EXT-X-ENDLIST", stored["hls/index.m3u8"]);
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
        var presenter = RunUntil(() => view.GetVisualDescendants().OfType<Pelberia.Editor.View.Controls.TimelinePresenter>().FirstOrDefault(p => p.ContextMenuProvider != null))!;
        var rightClick = new Pelberia.Client.Skia.Interfaces.MouseEventData(new SkiaSharp.SKPoint(100, (float)timeline.HeaderHeight + 10), button: Pelberia.Client.Skia.Interfaces.MouseButton.Right);
        object? hit = null;
        Assert.NotNull(RunUntil(() => presenter.ContextMenuProvider.ShouldOpenMenuOnRightClick(rightClick, out hit) ? hit : null));
        Assert.Same(row, hit);
        Assert.Empty(editor.Errors);
    }

    // An open edit's Timeline laid out while its bridge arranges the clips on its own thread: the layout's new size
    // moves the scroll's scale limits, and the zoom slider writes the scale back inside their notification, while
    // the bridge sets the timing's duration, whose notification moves the same limits. A thread of the test lays the
    // timeline out, as the UI thread does (a UI thread held for good would hang the test run), and the thread that moves
    // the limits is held inside their notification until the bridge sets the duration; all must go on, and the bridge
    // lays out the clips.
    [AvaloniaFact]
    public void An_edits_timeline_laid_out_while_its_bridge_sets_the_duration_goes_on()
    {
        using var editor = new SignedInEditor();
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        RunUntil(() => editor.Text("Practice reel"));
        // The edit's three clips, of 4, 6 and 9 seconds.
        editor.Server.Keep(new global::LanvaLix.Editor.EditorPlaylist { Items = new global::LanvaLix.PagedResponse<global::LanvaLix.Editor.EditorClip>([.. new[] { 4000, 6000, 9000 }.Select((length, i) =>
            new global::LanvaLix.Editor.EditorClip { CustomerClip = new global::LanvaLix.Editor.CustomerClip { Id = $"clip{i + 1}", Title = $"Clip {i + 1}", Edit = new global::LanvaLix.DocumentRef { Id = "edit1" },
                Timings = new global::LanvaLix.Editor.ClipTimings { StartIn = 1000, StartOut = 1000 + length } }, Tags = [] })], 3) });
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        DependencyResolver.Container.GetService<Pelberia.Editor.Infrastructure.Events.IEventManager>().GetEvent<OpenOrFocusEditEvent>()
            .Publish(new OpenOrFocusEditEventArgs("edit1", null, false, Pelberia.Editor.Model.PlaylistOpeningModes.None));
        var pane = RunUntil(() => viewModel.BottomLeftPanelGroup.SelectedPanel as DynamicPaneViewModel is { IsInitialized: true } p ? p : null)!;
        pane.View = pane.Views.First(v => v.ViewType == PresentationViewType.Timeline);
        var panel = RunUntil(() => pane.View.Content is TimelineContentViewViewModel { TimelinePanel: { IsLoading: false } t }
            && t.Timeline.Rows.FirstOrDefault()?.Incidents.Count == 3 && t.Timeline.Scroll.ScaleMin > 0 ? t : null)!;
        var timeline = panel.Timeline;
        // The pane shows its Playlist again, so only the timeline's view, hidden but kept, lays the timeline out: in its
        // frame, on the task pool, after each load. The bridge lets the clips go and arranges the empty timeline (its
        // duration 0), then takes them again, as the Timeline's load does.
        pane.View = pane.Views.First(v => v.ViewType == PresentationViewType.Playlist);
        RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Editor.View.Panels.TimelinePanel>().Any() ? null : pane);
        var duration = timeline.Timing.Duration;
        // A view tall enough for every row while the timeline empties, so no scroll bar comes or goes (nor the limits with it).
        var width = timeline.Scroll.Size.Width;
        timeline.Scroll.Size = SkiaSharp.SKRect.Create(width, 100000);
        panel.Bridge.Clear();
        var emptied = panel.Bridge.Arrange();
        Assert.NotNull(RunUntil(() => emptied.IsCompleted && timeline.Timing.Duration == 0 ? emptied : null));
        // The view's layout after that load sizes the timeline to its frame again; the test's layout comes after, so its
        // size is not taken back (the frame holds the empty timeline's rows, so the limits stay).
        Assert.NotNull(RunUntil(() => timeline.Scroll.Size.Height < 100000 ? emptied : null));
        var taken = panel.Bridge.Init(panel.ItemsProxy, timeline);
        Assert.NotNull(RunUntil(() => taken.IsCompleted ? taken : null));

        var bridgeSetsDuration = new ManualResetEventSlim();
        using var durationChanging = timeline.Timing.Changing.Where(c => c.PropertyName == nameof(timeline.Timing.Duration)).Subscribe(_ => bridgeSetsDuration.Set());
        // A height that brings the vertical scroll bar, which changes the width the limits follow.
        var layout = new Thread(() => timeline.Scroll.Size = SkiaSharp.SKRect.Create(width, 1)) { IsBackground = true };
        var limitsNotifying = new ManualResetEventSlim();
        // Held by the thread that changes the limits: the layout, or the view's layout if it was still working out the
        // scroll bars when the test's size came.
        using var limitsChanged = timeline.Scroll.Changed.Where(c => c.PropertyName == nameof(timeline.Scroll.ScaleMin)).Take(1).Subscribe(_ =>
        {
            limitsNotifying.Set();
            bridgeSetsDuration.Wait(TimeSpan.FromSeconds(3));
            Thread.Sleep(300);
            // What the zoom slider does when the new limit moves its value.
            timeline.Timing.Scale *= 2;
        });
        layout.Start();
        Assert.True(limitsNotifying.Wait(TimeSpan.FromSeconds(20)));
        var arranged = panel.Bridge.Arrange();

        // The UI thread is left alone while the two threads run: a job of it touching the timing would wait for good too.
        Assert.True(layout.Join(TimeSpan.FromSeconds(20)), "The layout waits for good for the timing the bridge holds.");
        Assert.NotNull(RunUntil(() => arranged.IsCompleted ? arranged : null));
        Assert.Equal(duration, timeline.Timing.Duration);
        Assert.Equal(3, timeline.Rows.First().Incidents.Count);
        Assert.Empty(editor.Errors);
    }

    // A custom edit's open Timeline view takes a clip pasted into the edit's playlist (a clip of any asset: the edit
    // holds none) into its clips row, and a user tag added from the clip's menu shows as the tag's row of its row
    // perspective and on the playlist's row, which drops it again when Remove Tags takes it off on the Timeline view;
    // the clip deleted from the edit leaves it.
    [AvaloniaFact]
    public void A_custom_edits_timeline_view_takes_a_pasted_clip_and_its_added_tag_and_drops_it_when_deleted()
    {
        using var editor = new SignedInEditor(signIn: false);
        // The user's sport is basketball, whose tag hierarchies hold the user tags.
        var basketball = new global::LanvaLix.DocumentRef { Id = "570aaedc46c5d11de0f8c0bc" };
        editor.Server.Keep(new global::LanvaLix.Sport.Sport { Id = basketball.Id, Name = "Basketball" });
        editor.Server.Keep(new global::LanvaLix.Sport.League { Id = "league", Iid = 12, Name = "League", Sport = basketball });
        var login = (IdentityServerLoginDialogViewModel)editor.Dialogs.GetAllDialogs().Last();
        login.OnBrowserNavigated(new Uri(login.RedirectUri + "?code=signed-in"));
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        RunUntil(() => editor.Text("Practice reel"));
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        DependencyResolver.Container.GetService<Pelberia.Editor.Infrastructure.Events.IEventManager>().GetEvent<OpenOrFocusEditEvent>()
            .Publish(new OpenOrFocusEditEventArgs("edit1", null, false, Pelberia.Editor.Model.PlaylistOpeningModes.None));
        var pane = RunUntil(() => viewModel.BottomLeftPanelGroup.SelectedPanel as DynamicPaneViewModel is { IsInitialized: true } p ? p : null)!;
        var playlist = RunUntil(() => pane.View?.Content as PlaylistContentViewViewModel)!;
        pane.View = pane.Views.First(v => v.ViewType == PresentationViewType.Timeline);
        var timeline = RunUntil(() => pane.View.Content is TimelineContentViewViewModel { TimelinePanel.IsLoading: false } t ? t.TimelinePanel : null)!;

        // A clip copied from another edit, pasted into the playlist.
        DependencyResolver.Container.GetService<Pelberia.Editor.ViewModel.Interfaces.IClipRowsClipboard>().SetClips([new Pelberia.Data.CustomerClipState(new global::LanvaLix.Editor.EditorClip
        {
            CustomerClip = new global::LanvaLix.Editor.CustomerClip
            {
                Title = "Corner three", Timings = new global::LanvaLix.Editor.ClipTimings { StartIn = 40000, StartOut = 45000 },
                Event = new global::LanvaLix.Sport.SportEventRef { Id = "event1" },
                MediaSources = [new global::LanvaLix.Editor.MediaSource { MediaIdentifier = "asset1", SourceType = global::LanvaLix.Editor.MediaSourceType.HyperAsset }]
            },
            Tags = []
        })]);
        playlist.PasteClipsCommand.Execute(null);

        var clip = RunUntil(() => timeline.ItemsProxy.FirstOrDefault(c => c.Title == "Corner three"))!;
        Assert.NotNull(clip);
        Assert.NotNull(RunUntil(() => timeline.Timeline.Rows.FirstOrDefault()?.Incidents.FirstOrDefault()));

        // Add Tags > User Tags on the clip, a new user tag.
        var menu = DependencyResolver.CreateInstance<ClipHierarchyContextMenuViewModel>(timeline, new[] { clip }, false);
        RunUntil(() => menu.InitializationTask.IsCompleted ? menu : null);
        var added = menu.TryAddTags(clip, [menu.CreateNewTag(clip, "QA check", "5e456a2a663c6b5fc446a622", Guid.NewGuid().ToString(), true)]);
        RunUntil(() => added.IsCompleted ? added : null);

        Assert.NotNull(RunUntil(() => timeline.Timeline.Rows.FirstOrDefault(r => r.Title == "QA check")));
        Assert.Empty(editor.Errors);

        // Remove Tags on the Timeline view takes the tag from the playlist's row (its User Tags text) too.
        var row = playlist.ItemsProxy.First(c => c.Title == "Corner three");
        Assert.Contains("QA check", RunUntil(() => row.NonSportTagsInfo?.Contains("QA check") == true ? row.NonSportTagsInfo : null));
        menu = DependencyResolver.CreateInstance<ClipHierarchyContextMenuViewModel>(timeline, new[] { clip }, false);
        RunUntil(() => menu.InitializationTask.IsCompleted ? menu : null);
        menu.RemoveTagCommand.Execute(clip.Tags.First(t => t.Text == "QA check")).Subscribe();
        Assert.Equal("gone", RunUntil(() => row.NonSportTagsInfo?.Contains("QA check") == false ? "gone" : null));

        // The clip deleted from the edit (the playlist's Delete, whose clip operation names only the clip ids) leaves it.
        var deleted = DependencyResolver.Container.GetService<Pelberia.Data.Commands.IDataAggregator>().Clips.Delete([clip.Id]);
        RunUntil(() => deleted.IsCompleted ? deleted : null);
        Assert.Equal("gone", RunUntil(() => timeline.ItemsProxy.Any(c => c.Title == "Corner three") ? null : "gone"));
    }

    // A clip copied from another edit is pasted on a custom edit's Timeline view (its clip menu's Paste, Ctrl+V there):
    // the view offers the paste and the clip is added to the edit, on the servers too.
    [AvaloniaFact]
    public void A_custom_edits_timeline_view_pastes_a_copied_clip_into_the_edit()
    {
        using var editor = new SignedInEditor();
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        RunUntil(() => editor.Text("Practice reel"));
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        DependencyResolver.Container.GetService<Pelberia.Editor.Infrastructure.Events.IEventManager>().GetEvent<OpenOrFocusEditEvent>()
            .Publish(new OpenOrFocusEditEventArgs("edit1", null, false, Pelberia.Editor.Model.PlaylistOpeningModes.None));
        var pane = RunUntil(() => viewModel.BottomLeftPanelGroup.SelectedPanel as DynamicPaneViewModel is { IsInitialized: true } p ? p : null)!;
        pane.View = pane.Views.First(v => v.ViewType == PresentationViewType.Timeline);
        var timeline = RunUntil(() => pane.View.Content is TimelineContentViewViewModel { TimelinePanel.IsLoading: false } t ? t.TimelinePanel : null)!;

        DependencyResolver.Container.GetService<Pelberia.Editor.ViewModel.Interfaces.IClipRowsClipboard>().SetClips([new Pelberia.Data.CustomerClipState(new global::LanvaLix.Editor.EditorClip
        {
            CustomerClip = new global::LanvaLix.Editor.CustomerClip
            {
                Title = "Corner three", Timings = new global::LanvaLix.Editor.ClipTimings { StartIn = 40000, StartOut = 45000 },
                MediaSources = [new global::LanvaLix.Editor.MediaSource { MediaIdentifier = "asset1", SourceType = global::LanvaLix.Editor.MediaSourceType.HyperAsset }]
            },
            Tags = []
        })]);
        Assert.True(timeline.PasteClipsCommand.CanExecute(null));
        timeline.PasteClipsCommand.Execute(null);

        Assert.NotNull(RunUntil(() => timeline.ItemsProxy.FirstOrDefault(c => c.Title == "Corner three")));
        Assert.NotNull(RunUntil(() => editor.Server.Calls.ToList().SelectMany(c => c.Args).OfType<System.Collections.IEnumerable>().SelectMany(a => a.OfType<global::LanvaLix.Editor.CustomerClip>())
            .FirstOrDefault(c => c.Title == "Corner three" && c.Edit?.Id == "edit1")));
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

    // The matrix's search bar is joined to its panel again when the same view model comes back (as the pane's content
    // is taken off and put back).
    [AvaloniaFact]
    public void The_matrix_search_bar_is_joined_again_when_its_view_model_comes_back()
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
        var content = view.DataContext!;

        view.DataContext = null;
        view.DataContext = content;

        Assert.NotNull(((MatrixContentViewViewModel)content).MatrixPanel.MaterializeSearchPanelColumnFilters);
        Assert.Empty(editor.Errors);
    }

    // The matrix's menu Export, with CSV only (the user may export playlist data), writes Export.csv: a row per clip
    // under the playlist's column headers, each cell the text the column shows (a clip without tags keeps its columns).
    [AvaloniaFact]
    public void The_matrix_menus_export_as_csv_only_writes_a_row_per_clip_under_the_columns()
    {
        using var editor = new SignedInEditor(signIn: false);
        editor.Server.Grant("export_playlist_data");
        var login = (Pelberia.Editor.ViewModel.Dialogs.IdentityServerLoginDialogViewModel)editor.Dialogs.GetAllDialogs().Last();
        login.OnBrowserNavigated(new Uri(login.RedirectUri + "?code=signed-in"));
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        RunUntil(() => editor.Text("Practice reel"));
        editor.Server.Keep(new global::LanvaLix.Editor.EditorPlaylist { Items = new global::LanvaLix.PagedResponse<global::LanvaLix.Editor.EditorClip>([new global::LanvaLix.Editor.EditorClip
        {
            CustomerClip = new global::LanvaLix.Editor.CustomerClip { Id = "clip1", Title = "Drill", Edit = new global::LanvaLix.DocumentRef { Id = "edit1" }, Timings = new global::LanvaLix.Editor.ClipTimings { StartOut = 1000 } },
            Tags = []
        }], 1) });
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        DependencyResolver.Container.GetService<Pelberia.Editor.Infrastructure.Events.IEventManager>().GetEvent<OpenOrFocusEditEvent>()
            .Publish(new OpenOrFocusEditEventArgs("edit1", null, false, Pelberia.Editor.Model.PlaylistOpeningModes.None));
        var pane = RunUntil(() => viewModel.BottomLeftPanelGroup.SelectedPanel as DynamicPaneViewModel is { IsInitialized: true } p ? p : null)!;
        pane.View = pane.Views.First(v => v.ViewType == PresentationViewType.Matrix);
        // The matrix shows while it still loads its clips (its menu's Export reaches it once loaded).
        RunUntil(() => pane.View.IsInitialized ? pane.View : null);
        var view = RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Editor.View.Panels.MatrixPanel>().FirstOrDefault())!;
        var presenter = RunUntil(() => view.GetVisualDescendants().OfType<Pelberia.Editor.View.Controls.TimelinePresenter>().FirstOrDefault(p => p.ContextMenuProvider != null))!;

        var menu = (Avalonia.Controls.ContextMenu)presenter.ContextMenuProvider.GetMenuControl(
            new Pelberia.Client.Skia.Interfaces.MouseEventData(new SkiaSharp.SKPoint(10, 10), button: Pelberia.Client.Skia.Interfaces.MouseButton.Right), null).Result!;
        menu.Items.OfType<Avalonia.Controls.MenuItem>().Single(i => (string?)i.Header == Pelberia.Editor.ViewModel.Resources.Strings.ExportMenu).Command!.Execute(null);
        var export = RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<ExportEditDialogViewModel>().FirstOrDefault())!;
        var root = Directory.CreateTempSubdirectory("editor-csv-").FullName;
        export.RootPath = root;
        var dialog = RunUntil(() => editor.Dialogs.GetCurrentNavigationItem()?.Dialog as Pelberia.Editor.View.Dialogs.ExportEditDialog)!;
        RunUntil(() => dialog.GetVisualDescendants().OfType<Avalonia.Controls.RadioButton>().FirstOrDefault(r => (string?)r.Content == "CSV only"))!
            .Command!.Execute(Pelberia.Editor.Model.Enums.ExportDestination.Csv);
        RunUntil(() => dialog.GetVisualDescendants().OfType<Avalonia.Controls.Button>().FirstOrDefault(b => (string?)b.Content == "OK" && b.Command?.CanExecute(null) == true))!.Command!.Execute(null);

        var file = Path.Combine(root, export.EditFolder!, "Export.csv");
        // The file is there once its rows are written (it shows as soon as the writer opens it).
        Assert.NotNull(RunUntil(() => File.Exists(file) && File.ReadAllLines(file).Length > 1 ? file : null));
        using var csv = new CsvHelper.CsvReader(new StringReader(File.ReadAllText(file)), System.Globalization.CultureInfo.InvariantCulture);
        csv.Read();
        csv.ReadHeader();
        Assert.True(csv.Read());
        Assert.Equal(csv.HeaderRecord!.Length, csv.Parser.Count);
        Assert.Equal("Drill", csv.GetField("Title"));
        Assert.False(csv.Read());
        Assert.Empty(editor.Errors);
        Directory.Delete(root, true);
    }

    // A right click on a matrix cell selects the cell before its menu opens, so the menu's Export offers the cell's
    // clips first, and CSV only writes them. The tilted column title met going up from the cell is its column's.
    [AvaloniaFact]
    public void A_right_click_on_a_matrix_cell_selects_it_and_the_menus_export_writes_its_clips()
    {
        var (editor, matrix, provider, cell, click) = MatrixOverTaggedClips();
        using var _ = editor;
        var title = Enumerable.Range(1, (int)click.Location.Y).Select(up => provider.ShouldOpenMenuOnRightClick(
                new Pelberia.Client.Skia.Interfaces.MouseEventData(new SkiaSharp.SKPoint(click.Location.X, click.Location.Y - up), button: Pelberia.Client.Skia.Interfaces.MouseButton.Right), out var hit) ? hit : null)
            .OfType<Pelberia.Client.Controls.Timeline.ViewModels.MatrixColumnViewModel>().First();
        Assert.Contains(cell, title.Incidents);
        provider.OnContextMenuOpening(click, cell);
        var selected = Assert.Single(matrix.Bridge.GetSelectedItems());

        var menu = (Avalonia.Controls.ContextMenu)provider.GetMenuControl(click, cell).Result!;
        menu.Items.OfType<Avalonia.Controls.MenuItem>().Single(i => (string?)i.Header == Pelberia.Editor.ViewModel.Resources.Strings.ExportMenu).Command!.Execute(null);
        var export = RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<ExportEditDialogViewModel>().FirstOrDefault())!;
        Assert.Equal(Pelberia.Editor.Model.Enums.ExportContent.SelectedClips, export.ExportContent);
        export.RootPath = Directory.CreateTempSubdirectory("editor-csv-").FullName;
        var dialog = RunUntil(() => editor.Dialogs.GetCurrentNavigationItem()?.Dialog as Pelberia.Editor.View.Dialogs.ExportEditDialog)!;
        RunUntil(() => dialog.GetVisualDescendants().OfType<Avalonia.Controls.RadioButton>().FirstOrDefault(r => (string?)r.Content == "CSV only"))!
            .Command!.Execute(Pelberia.Editor.Model.Enums.ExportDestination.Csv);
        RunUntil(() => dialog.GetVisualDescendants().OfType<Avalonia.Controls.Button>().FirstOrDefault(b => (string?)b.Content == "OK" && b.Command?.CanExecute(null) == true))!.Command!.Execute(null);

        var file = Path.Combine(export.RootPath, export.EditFolder!, "Export.csv");
        var rows = RunUntil(() => File.Exists(file) && File.ReadAllLines(file) is { Length: > 1 } lines ? lines : null)!;
        Assert.Equal(2, rows.Length);
        Assert.Contains(selected.Title, rows[1]);
        Assert.Empty(editor.Errors);
        Directory.Delete(export.RootPath, true);
    }

    // A matrix loaded while the main thread is busy still counts its clips' tags: it is built from the edit's rows,
    // not from the list before the main thread gets to show them.
    [AvaloniaFact]
    public void A_matrix_loaded_while_the_main_thread_is_busy_counts_its_clips()
    {
        var (editor, _, _, cell, _) = MatrixOverTaggedClips(busy: true);
        using var _ = editor;
        Assert.Equal("1", Assert.IsAssignableFrom<Pelberia.Client.Controls.Timeline.MatrixCellViewModel>(cell).Title);
    }

    // Clips opened in a new edit (as a matrix cell or a shot chart's zone opens its clips) are listed in its pane.
    [AvaloniaFact]
    public void Clips_opened_in_a_new_edit_are_listed_in_its_pane()
    {
        using var editor = new SignedInEditor();
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        RunUntil(() => editor.Text("Practice reel"));
        editor.Server.Keep(new global::LanvaLix.Editor.EditorPlaylist { Items = new global::LanvaLix.PagedResponse<global::LanvaLix.Editor.EditorClip>([new global::LanvaLix.Editor.EditorClip
        {
            CustomerClip = new global::LanvaLix.Editor.CustomerClip { Id = "clip1", Title = "Drill", Edit = new global::LanvaLix.DocumentRef { Id = "edit1" }, Timings = new global::LanvaLix.Editor.ClipTimings { StartOut = 1000 } },
            Tags = []
        }], 1) });
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        DependencyResolver.Container.GetService<Pelberia.Editor.Infrastructure.Events.IEventManager>().GetEvent<OpenOrFocusEditEvent>()
            .Publish(new OpenOrFocusEditEventArgs("edit1", null, false, Pelberia.Editor.Model.PlaylistOpeningModes.None));
        var pane = RunUntil(() => viewModel.BottomLeftPanelGroup.SelectedPanel as DynamicPaneViewModel is { IsInitialized: true } p ? p : null)!;
        var reel = RunUntil(() => pane.View?.Content as PlaylistContentViewViewModel is { } p && p.ItemsProxy.Any() ? p : null)!;

        reel.OpenTransientEditWithClips("Drills", reel.ItemsProxy.ToList());

        var opened = RunUntil(() => viewModel.BottomLeftPanelGroup.Panels.OfType<DynamicPaneViewModel>().FirstOrDefault(p => p.Header.Title == "Drills" && p.IsInitialized))!;
        var playlist = RunUntil(() => opened.View?.Content as PlaylistContentViewViewModel is { } p && p.ItemsProxy.Any() ? p : null)!;
        Assert.Equal("Drill", Assert.Single(playlist.ItemsProxy).Title);
        Assert.Empty(editor.Errors);
    }

    // A double click on a matrix cell opens its clips as a temp edit, which the auto-save stores. Closed unchanged it is
    // deleted; changed, its close asks whether to keep it: Cancel keeps the pane, No deletes the edit and closes it.
    [AvaloniaFact]
    public void A_matrix_cells_temp_edit_is_deleted_on_close_unless_kept()
    {
        var (editor, matrix, provider, cell, click) = MatrixOverTaggedClips();
        using var _ = editor;
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        var calls = editor.Server.Calls;

        var unchanged = OpenTempEdit(viewModel, matrix, provider, cell, click);
        var closing = unchanged.CloseByUserCommand.ExecuteAsync();
        RunUntil(() => closing.IsCompleted ? closing : null);
        Assert.True(Deleted(calls, unchanged.EditId));
        Assert.Empty(editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>());

        var changed = Changed(editor, OpenTempEdit(viewModel, matrix, provider, cell, click));
        MessageBoxViewModel? Question() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault();
        var cancelled = changed.CloseByUserCommand.ExecuteAsync();
        RunUntil(Question)!.AcceptWithDialogResult(2);
        RunUntil(() => cancelled.IsCompleted ? cancelled : null);
        Assert.Contains(changed, viewModel.BottomLeftPanelGroup.Panels);
        Assert.False(Deleted(calls, changed.EditId));
        closing = changed.CloseByUserCommand.ExecuteAsync();
        RunUntil(Question)!.AcceptWithDialogResult(1);
        RunUntil(() => closing.IsCompleted ? closing : null);

        Assert.True(Deleted(calls, changed.EditId));
        Assert.DoesNotContain(changed, viewModel.BottomLeftPanelGroup.Panels);
        Assert.Null(Question());
        Assert.Empty(editor.Errors);
    }

    // A temp edit closed while its auto-save still runs, after another temp edit was saved: its close waits for its
    // own save and deletes the edit by the id that save gave.
    [Fact]
    public async Task A_temp_edit_closed_while_its_save_runs_is_deleted_by_its_saved_id()
    {
        var registry = new Pelberia.Editor.ViewModel.Services.TempEditAutoSaving.InMemoryAutoSavedEditRegistry(
            new Pelberia.Editor.Infrastructure.Events.Reactive.ReactiveEventManager());
        await registry.Register(Guid.NewGuid(), () => Task.FromResult("first"));
        var second = Guid.NewGuid();
        var saving = new TaskCompletionSource<string>();
        var registering = registry.Register(second, () => saving.Task);
        var deleted = new List<string>();

        var closing = registry.Unregister(second, () => Task.FromResult<int?>(1), id => { deleted.Add(id); return Task.CompletedTask; });
        saving.SetResult("second");

        Assert.True(await closing);
        Assert.False(await registering);
        Assert.Equal(["second"], deleted);
    }

    // Closing the main window closes the panes first, as an area's Close All Tabs does: with a changed and an unchanged
    // Matrix temp edit open beside Practice reel, the temp edit question is asked once; Cancel keeps the window open
    // with the panes, No deletes both temp edits and, once Practice reel closed at its own question, the window closes.
    [AvaloniaFact]
    public void Closing_the_main_window_closes_the_temp_edits_first()
    {
        var (editor, matrix, provider, cell, click) = MatrixOverTaggedClips();
        using var _ = editor;
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        var calls = editor.Server.Calls;
        var unchanged = OpenTempEdit(viewModel, matrix, provider, cell, click);
        var changed = Changed(editor, OpenTempEdit(viewModel, matrix, provider, cell, click));
        MessageBoxViewModel? Question(string text) => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault(m => m.Message.Contains(text));
        var closed = false;
        editor.Window.Closed += (_, _) => closed = true;

        editor.Window.Close();
        RunUntil(() => Question("temp edit"))!.AcceptWithDialogResult(2);
        RunUntil(() => Question("temp edit") == null ? editor.Window : null);
        Assert.False(closed);
        Assert.Equal(3, viewModel.BottomLeftPanelGroup.Panels.Count);

        editor.Window.Close();
        RunUntil(() => Question("temp edit"))!.AcceptWithDialogResult(1);
        RunUntil(() => Question("re-publishing"))!.AcceptWithDialogResult(0);
        RunUntil(() => closed ? editor.Window : null);

        Assert.True(Deleted(calls, unchanged.EditId));
        Assert.True(Deleted(calls, changed.EditId));
        Assert.Null(Question("temp edit"));
        Assert.Empty(editor.Errors);
    }

    // A matrix cell activated, as a double click does, opens its clips as a temp edit.
    private static DynamicPaneViewModel OpenTempEdit(MainWindowViewModel viewModel, MatrixPanelViewModel matrix,
        Pelberia.Client.Controls.Avalonia.ViewHosts.ISkiaContextMenuProvider provider, object cell, Pelberia.Client.Skia.Interfaces.MouseEventData click)
    {
        var open = viewModel.BottomLeftPanelGroup.Panels.ToList();
        provider.OnContextMenuOpening(click, cell);
        matrix.Timeline.ActivatedIncident = (Pelberia.Client.Controls.Timeline.IncidentViewModel)cell;
        return RunUntil(() => viewModel.BottomLeftPanelGroup.Panels.Except(open).OfType<DynamicPaneViewModel>().FirstOrDefault(p => p.EditId != null))!;
    }

    // The temp edit's clip deleted through its playlist's Delete; the edit's clip count, written after its clip left,
    // marks it changed.
    private static DynamicPaneViewModel Changed(SignedInEditor editor, DynamicPaneViewModel tempEdit)
    {
        var playlist = RunUntil(() => tempEdit.View?.Content as PlaylistContentViewViewModel is { } p && p.ItemsProxy.Any() ? p : null)!;
        playlist.SetSelectedItem(playlist.ItemsProxy.First());
        playlist.DeleteClipsCommand.Execute(null);
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.AcceptWithDialogResult(0);
        var registry = DependencyResolver.Container.GetService<Pelberia.Editor.ViewModel.Services.TempEditAutoSaving.IAutoSavedEditRegistry>();
        return RunUntil(() => registry.GetDirtyEditTitles([tempEdit.EditId]).Any() ? tempEdit : null)!;
    }

    private static bool Deleted(List<(string Method, object[] Args)> calls, string editId)
    {
        lock (calls) return calls.Any(c => c.Method == "Delete" && c.Args[0] is IEnumerable<string> ids && ids.Contains(editId));
    }

    // The signed-in Editor (who may export playlist data) with the Practice reel's Matrix view over two clips of two
    // box score tags, and a cell holding one of them, as a right click at its place finds it.
    private static (SignedInEditor, MatrixPanelViewModel, Pelberia.Client.Controls.Avalonia.ViewHosts.ISkiaContextMenuProvider, object, Pelberia.Client.Skia.Interfaces.MouseEventData) MatrixOverTaggedClips(bool busy = false)
    {
        // The user's sport is basketball, whose tag hierarchy gives the matrix its box score rows and columns.
        var editor = new SignedInEditor(signIn: false);
        editor.Server.Grant("export_playlist_data");
        var basketball = new global::LanvaLix.DocumentRef { Id = "570aaedc46c5d11de0f8c0bc" };
        editor.Server.Keep(new global::LanvaLix.Sport.Sport { Id = basketball.Id, Name = "Basketball" });
        editor.Server.Keep(new global::LanvaLix.Sport.League { Id = "league", Iid = 12, Name = "League", Sport = basketball });
        editor.Server.Keep(new global::LanvaLix.Editor.CustomerEdit
        {
            Id = "edit1", Title = "Practice reel", EditType = global::LanvaLix.Editor.EditType.Custom, Created = DateTime.UtcNow, Updated = DateTime.UtcNow,
            Sport = basketball, User = new global::LanvaLix.Security.UserRef { Id = "user" }, Segments = [], Bookmarks = []
        });
        var login = (Pelberia.Editor.ViewModel.Dialogs.IdentityServerLoginDialogViewModel)editor.Dialogs.GetAllDialogs().Last();
        login.OnBrowserNavigated(new Uri(login.RedirectUri + "?code=signed-in"));
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        RunUntil(() => editor.Text("Practice reel"));
        global::LanvaLix.Editor.EditorClip Clip(string id, string title, string nodeId, int order) => new()
        {
            CustomerClip = new global::LanvaLix.Editor.CustomerClip { Id = id, Title = title, Order = order, Edit = new global::LanvaLix.DocumentRef { Id = "edit1" }, Timings = new global::LanvaLix.Editor.ClipTimings { StartOut = 1000 } },
            Tags = [new global::LanvaLix.Tagging.EventTag { Id = "tag-" + id, Text = title, TagHierarchyId = "5e456a29663c6b5fc446a61f", NodeId = nodeId }]
        };
        editor.Server.Keep(new global::LanvaLix.Editor.EditorPlaylist { Items = new global::LanvaLix.PagedResponse<global::LanvaLix.Editor.EditorClip>(
            [Clip(Guid.NewGuid().ToString("N"), "Corner three", "5e456a24cdfb44a81c4b2c40", 1), Clip(Guid.NewGuid().ToString("N"), "Layup", "5e456a24cdfb44a81c4b2c3d", 2)], 2) });
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        DependencyResolver.Container.GetService<Pelberia.Editor.Infrastructure.Events.IEventManager>().GetEvent<OpenOrFocusEditEvent>()
            .Publish(new OpenOrFocusEditEventArgs("edit1", null, false, Pelberia.Editor.Model.PlaylistOpeningModes.None));
        var pane = RunUntil(() => viewModel.BottomLeftPanelGroup.SelectedPanel as DynamicPaneViewModel is { IsInitialized: true } p ? p : null)!;
        pane.View = pane.Views.First(v => v.ViewType == PresentationViewType.Matrix);
        // A busy main thread gets to its queued work only now and then while the matrix loads.
        for (var i = 0; busy && i < 3; i++)
        {
            Avalonia.Threading.Dispatcher.UIThread.RunJobs();
            Thread.Sleep(1000);
        }
        RunUntil(() => pane.View.IsInitialized ? pane.View : null);
        var view = RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Editor.View.Panels.MatrixPanel>().FirstOrDefault())!;
        var matrix = ((MatrixContentViewViewModel)view.DataContext!).MatrixPanel;
        var provider = RunUntil(() => view.GetVisualDescendants().OfType<Pelberia.Editor.View.Controls.TimelinePresenter>().FirstOrDefault(p => p.ContextMenuProvider != null))!.ContextMenuProvider;
        RunUntil(() => matrix.Timeline.Incidents.Any() ? matrix : null);
        object? cell = null;
        var click = RunUntil(() => Enumerable.Range(0, 4000).Select(i => new Pelberia.Client.Skia.Interfaces.MouseEventData(new SkiaSharp.SKPoint(i % 80 * 10, i / 80 * 10), button: Pelberia.Client.Skia.Interfaces.MouseButton.Right))
            .FirstOrDefault(c => provider.ShouldOpenMenuOnRightClick(c, out cell) && cell is Pelberia.Client.Controls.Timeline.MatrixCellViewModel { Title: "1" }))!;
        return (editor, matrix, provider, cell!, click);
    }
}
