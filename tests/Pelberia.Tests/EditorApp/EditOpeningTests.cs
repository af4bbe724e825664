using Avalonia;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.VisualTree;
using Pelberia.Client.Communication.Interfaces;
using Pelberia.Client;
using Pelberia.Data;
using Pelberia.Editor;
using Pelberia.Editor.Infrastructure.Bralavan;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Panels;

using static Pelberia.Tests.EditorApp.MainWindowAfterSignInTests;
using static Pelberia.Tests.VideoExpress.LoginViewModelTests;

namespace Pelberia.Tests.EditorApp;

// An edit opened as a user opens it, in the signed-in main window.
public class EditOpeningTests
{
    [AvaloniaFact]
    public void Double_clicking_a_custom_edit_opens_it_in_an_edit_pane()
    {
        using var editor = new SignedInEditor();
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        var row = RunUntil(() => editor.Text("Practice reel"))!;
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;

        var point = row.TranslatePoint(new Point(row.Bounds.Width / 2, row.Bounds.Height / 2), editor.Window)!.Value;
        editor.Window.MouseMove(point);
        for (var click = 0; click < 2; click++)
        {
            editor.Window.MouseDown(point, MouseButton.Left);
            editor.Window.MouseUp(point, MouseButton.Left);
        }

        var pane = RunUntil(() => viewModel.BottomLeftPanelGroup.SelectedPanel as DynamicPaneViewModel);
        Assert.Equal("edit1", pane?.EditId);
        Assert.NotNull(RunUntil(() => pane!.IsInitialized ? pane : null));
        Assert.Empty(editor.Errors);
    }

    // A closed edit's views leave the key routing: once Practice reel's pane is closed, its playlist is no longer the
    // active panel of its place and Paste (Ctrl+V) with a copied clip reaches no view of it.
    [AvaloniaFact]
    public void A_closed_edits_playlist_no_longer_takes_the_paste_key()
    {
        using var editor = new SignedInEditor();
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        RunUntil(() => editor.Text("Practice reel"));
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        DependencyResolver.Container.GetService<IEventManager>().GetEvent<Pelberia.Editor.Model.Events.OpenOrFocusEditEvent>()
            .Publish(new Pelberia.Editor.Model.Events.OpenOrFocusEditEventArgs("edit1", null, false, Pelberia.Editor.Model.PlaylistOpeningModes.None));
        var pane = RunUntil(() => viewModel.BottomLeftPanelGroup.SelectedPanel as DynamicPaneViewModel is { IsInitialized: true } p ? p : null)!;
        var playlist = RunUntil(() => pane.View?.Content as PlaylistContentViewViewModel)!;
        // A click in the pane activates it (its dock pane's Activate), and with it its playlist.
        pane.Activate();
        Assert.NotNull(RunUntil(() => playlist.IsActivePanel ? playlist : null));
        DependencyResolver.Container.GetService<Pelberia.Editor.ViewModel.Interfaces.IClipRowsClipboard>().SetClips([new CustomerClipState(new global::LanvaLix.Editor.EditorClip
        {
            CustomerClip = new global::LanvaLix.Editor.CustomerClip { Title = "Corner three", Timings = new global::LanvaLix.Editor.ClipTimings { StartIn = 40000, StartOut = 45000 } },
            Tags = []
        })]);

        var closing = pane.CloseByUserCommand.ExecuteAsync();
        RunUntil(() => closing.IsCompleted ? closing : null);

        var panels = DependencyResolver.Get<ActivePanelManager>();
        Assert.Equal("left", RunUntil(() => panels.IsActivePanel(playlist.GetDescriptor()) ? null : "left"));
        Assert.False(DependencyResolver.Get<Pelberia.Editor.Model.Interfaces.IAppActionService>()
            .Execute(Pelberia.Editor.Model.Configuration.ActionKeys.Paste, Pelberia.Client.Skia.Services.HotKey.None));
        Assert.Empty(editor.Errors);
    }

    // One Close of an edit's pane runs its close once: the edit's close event, which closes the edit's panes at that
    // place, leaves the pane already closing alone, so its re-publish question is asked once; Cancel keeps it closable.
    [AvaloniaFact]
    public void Closing_an_edits_pane_runs_its_close_once()
    {
        using var editor = SignedInWithPracticeReelChangedSincePublished();
        RunUntil(() => editor.Text("Practice reel"));
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        DependencyResolver.Container.GetService<IEventManager>().GetEvent<Pelberia.Editor.Model.Events.OpenOrFocusEditEvent>()
            .Publish(new Pelberia.Editor.Model.Events.OpenOrFocusEditEventArgs("edit1", null, false, Pelberia.Editor.Model.PlaylistOpeningModes.None));
        var pane = RunUntil(() => viewModel.BottomLeftPanelGroup.SelectedPanel as DynamicPaneViewModel is { IsInitialized: true } p ? p : null)!;
        var closes = 0;
        pane.Closed += (_, _) => closes++;
        MessageBoxViewModel? Question() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault(m => m.Message == "Do you want to close without re-publishing this Timeline?");

        var cancelled = pane.CloseByUserCommand.ExecuteAsync();
        RunUntil(Question)!.AcceptWithDialogResult(1);
        RunUntil(() => cancelled.IsCompleted ? cancelled : null);
        Assert.Contains(pane, viewModel.BottomLeftPanelGroup.Panels);

        var closing = pane.CloseByUserCommand.ExecuteAsync();
        RunUntil(Question)!.AcceptWithDialogResult(0);
        RunUntil(() => closing.IsCompleted ? closing : null);

        Assert.Null(Question());
        Assert.Equal(1, closes);
        Assert.DoesNotContain(pane, viewModel.BottomLeftPanelGroup.Panels);
        Assert.Empty(editor.Errors);
    }

    // An open edit deleted from the Custom Edits list is told to its pane, whose close then asks nothing (Practice reel
    // changed after its last Team Site publish would ask whether to close without re-publishing).
    [AvaloniaFact]
    public void An_open_edit_deleted_from_the_list_closes_without_its_republish_question()
    {
        using var editor = SignedInWithPracticeReelChangedSincePublished();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        var list = viewModel.CustomEditsPanel;
        list.SetSelectedItem(RunUntil(() => list.ItemsProxy.FirstOrDefault(r => r.Title == "Practice reel"))!);
        list.OpenLowerLeftCommand.Execute(null);
        var pane = RunUntil(() => viewModel.BottomLeftPanelGroup.SelectedPanel as DynamicPaneViewModel is { IsInitialized: true } p ? p : null)!;

        list.DeleteCommand.Execute(null);
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.AcceptWithDialogResult(0);
        RunUntil(() => list.ItemsProxy.Any(r => r.Title == "Practice reel") ? null : list);
        var closing = pane.CloseByUserCommand.ExecuteAsync();
        RunUntil(() => closing.IsCompleted ? closing : null);

        Assert.Empty(editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>());
        Assert.DoesNotContain(pane, viewModel.BottomLeftPanelGroup.Panels);
        Assert.Empty(editor.Errors);
    }

    // File > Log Out closes the open edit while the user is still signed in: its re-publish question comes first (Cancel
    // keeps the user signed in with the pane and the edit lists), then its playlist sends its clip order and the sign-out
    // goes on.
    [AvaloniaFact]
    public void Log_out_closes_an_open_edit_before_the_sign_out()
    {
        using var editor = SignedInWithPracticeReelChangedSincePublished();
        editor.Server.Keep(new global::LanvaLix.Editor.EditorPlaylist { Items = new global::LanvaLix.PagedResponse<global::LanvaLix.Editor.EditorClip>([new global::LanvaLix.Editor.EditorClip
        {
            CustomerClip = new global::LanvaLix.Editor.CustomerClip { Id = "clip1", Title = "Drill", Edit = new global::LanvaLix.DocumentRef { Id = "edit1" }, Timings = new global::LanvaLix.Editor.ClipTimings { StartOut = 1000 } },
            Tags = []
        }], 1) });
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        DependencyResolver.Container.GetService<IEventManager>().GetEvent<Pelberia.Editor.Model.Events.OpenOrFocusEditEvent>()
            .Publish(new Pelberia.Editor.Model.Events.OpenOrFocusEditEventArgs("edit1", null, false, Pelberia.Editor.Model.PlaylistOpeningModes.None));
        var pane = RunUntil(() => viewModel.BottomLeftPanelGroup.SelectedPanel as DynamicPaneViewModel is { IsInitialized: true } p ? p : null)!;
        RunUntil(() => pane.View is { IsInitialized: true } view ? view : null);
        var logOut = editor.MenuItem("File", "Log Out").Command!;
        MessageBoxViewModel? Question() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault(m => m.Message == "Do you want to close without re-publishing this Timeline?");
        IdentityServerLoginDialogViewModel? SignIn() => editor.Dialogs.GetAllDialogs().OfType<IdentityServerLoginDialogViewModel>().FirstOrDefault();
        var calls = editor.Server.Calls;

        logOut.Execute(null);
        RunUntil(Question)!.AcceptWithDialogResult(1);
        RunUntil(() => logOut.CanExecute(null) ? logOut : null);
        Assert.Contains(pane, viewModel.BottomLeftPanelGroup.Panels);
        Assert.Contains(viewModel.CustomEditsPanel, viewModel.TopLeftBottomPanelGroup.Panels);
        Assert.Null(SignIn());

        logOut.Execute(null);
        RunUntil(Question)!.AcceptWithDialogResult(0);
        RunUntil(SignIn);

        Assert.DoesNotContain(pane, viewModel.BottomLeftPanelGroup.Panels);
        Assert.NotNull(RunUntil(() => { lock (calls) return calls.FirstOrDefault(c => c.Method == "Reorder" && Equals(c.Args[0], "edit1")).Method; }));
        Assert.Empty(editor.Errors);
    }

    // The Editor signed in, its first notice closed, with Practice reel changed after its last Team Site publish.
    private static SignedInEditor SignedInWithPracticeReelChangedSincePublished()
    {
        var editor = new SignedInEditor(signIn: false);
        editor.Server.Keep(new global::LanvaLix.Editor.PracticeSession { Id = "session1", Title = "Practice reel", EditId = "edit1", Date = DateTime.UtcNow, Updated = DateTime.UtcNow.AddDays(-1) });
        var login = (IdentityServerLoginDialogViewModel)editor.Dialogs.GetAllDialogs().Last();
        login.OnBrowserNavigated(new Uri(login.RedirectUri + "?code=signed-in"));
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        return editor;
    }

    // The Custom Edits tab's tool bar opens the selected edit in the area each placement button names
    // (here the bottom right) and in a window of its own, and its toggles show where it is open.
    [AvaloniaFact]
    public void The_custom_edits_placement_buttons_open_the_edit_there_and_show_where_it_is_open()
    {
        using var editor = new SignedInEditor();
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        var panel = viewModel.CustomEditsPanel;
        panel.SetSelectedItem(RunUntil(() => panel.ItemsProxy.FirstOrDefault(r => r.Title == "Practice reel"))!);
        Pelberia.Themes.Avalonia.Controls.ImageToggleButton? Toggle(System.Windows.Input.ICommand command) => editor.Window.GetVisualDescendants()
            .OfType<Pelberia.Themes.Avalonia.Controls.ImageToggleButton>().FirstOrDefault(b => b.Command == command);
        var lowerRight = RunUntil(() => Toggle(panel.OpenLowerRightCommand))!;

        lowerRight.Command!.Execute(null);
        var pane = RunUntil(() => viewModel.BottomRightPanelGroup.SelectedPanel as DynamicPaneViewModel)!;
        Assert.Equal("edit1", pane.EditId);
        Assert.True(RunUntil(() => lowerRight.IsToggled ? "toggled" : null) != null);
        Assert.False(panel.IsOpenUpperRight);

        RunUntil(() => Toggle(panel.OpenNewWindowCommand))!.Command!.Execute(null);
        var window = RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<EditPaneDialogViewModel>().FirstOrDefault())!;
        Assert.Equal("edit1", window.EditId);
        Assert.True(RunUntil(() => panel.IsOpenNewWindow ? "open" : null) != null);
        Assert.True(panel.IsOpenLowerRight);
        Assert.Empty(editor.Errors);
    }

    [AvaloniaFact]
    public void An_open_edit_link_opens_its_team_site_playlist_in_an_edit_pane()
    {
        using var editor = new SignedInEditor();
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        RunUntil(() => editor.Text("Practice reel"));
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        // The program's link handler, with the scheme its App.config names.
        var container = DependencyResolver.Container;
        var settings = Fake<IAppConfigurationService>(out _, (m, _) => m.Name == "get_CustomUriScheme" ? "pelberiaeditor" : null);
        var links = new UriHandler(container.GetService<IEventManager>(), container.GetService<ICommServiceDataDeserializer>(),
            container.GetService<ActivePanelManager>(), settings, container.GetService<IUserContext>(), container.GetService<IFileSystemHelper>());

        Assert.True(links.Handle("pelberiaeditor:OpenEdit?playlistId=playlist1"));

        var pane = RunUntil(() => viewModel.BottomLeftPanelGroup.SelectedPanel as DynamicPaneViewModel);
        Assert.NotNull(RunUntil(() => pane!.IsInitialized ? pane : null));
        Assert.Equal("Web Edit", pane!.Header.Title);
        Assert.Empty(editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>());
        Assert.Empty(editor.Errors);
    }

    // TelvaRia's report link (its App.config's editor scheme, as its launcher builds it) is one the Editor's settings accept.
    [AvaloniaFact]
    public void TelvaRias_open_edit_link_opens_in_the_editor()
    {
        using var editor = new SignedInEditor();
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        RunUntil(() => editor.Text("Practice reel"));
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(dir!.FullName, "apps", "TelvaRia", "App.config")))
        {
            dir = dir.Parent;
        }
        var scheme = (string)System.Xml.Linq.XDocument.Load(Path.Combine(dir.FullName, "apps", "TelvaRia", "App.config")).Descendants("add")
            .Single(a => (string?)a.Attribute("key") == "SynergyDesktopEditorUriScheme").Attribute("value")!;
        var container = DependencyResolver.Container;
        var links = new UriHandler(container.GetService<IEventManager>(), container.GetService<ICommServiceDataDeserializer>(),
            container.GetService<ActivePanelManager>(), new AppConfigurationService(), container.GetService<IUserContext>(), container.GetService<IFileSystemHelper>());

        Assert.True(links.Handle(scheme + ":OpenEdit?playlistId=playlist1&maxclips=100&title=Dunks&bFullGame=0&profile=profile2"));

        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        var pane = RunUntil(() => viewModel.BottomLeftPanelGroup.SelectedPanel is DynamicPaneViewModel { IsInitialized: true } p ? p : null);
        Assert.Equal("Dunks", pane!.Header.Title);
        Assert.Empty(editor.Errors);
    }

    // A second start hands its link through the channel to the running Editor, which opens it; nothing is logged as failed.
    [AvaloniaFact]
    public void A_second_starts_link_reaches_the_running_editor()
    {
        using var editor = new SignedInEditor();
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        RunUntil(() => editor.Text("Practice reel"));
        using var running = new Pelberia.Editor.App.Services.CustomAppSchemeService(new AppConfigurationService());
        Assert.True(running.RegisterAsMainInstance());
        var logged = new LoggedErrors();
        var logger = Serilog.Log.Logger;
        Serilog.Log.Logger = new Serilog.LoggerConfiguration().WriteTo.Sink(logged).CreateLogger();
        try
        {
            new Pelberia.Editor.App.Services.CustomAppSchemeService(new AppConfigurationService()).ProcessInitArguments("pelberiaeditor:OpenEdit?playlistId=playlist1");
        }
        finally
        {
            Serilog.Log.Logger = logger;
        }

        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        var pane = RunUntil(() => viewModel.BottomLeftPanelGroup.SelectedPanel is DynamicPaneViewModel { IsInitialized: true } p ? p : null);
        Assert.Equal("Web Edit", pane!.Header.Title);
        Assert.Empty(logged.Errors);
        Assert.Empty(editor.Errors);
    }

    private sealed class LoggedErrors : Serilog.Core.ILogEventSink
    {
        public List<string> Errors { get; } = [];

        // The second start sends its link on the caller's thread; errors other threads log meanwhile (work an earlier
        // test's Editor left running) are not its own.
        private readonly int _thread = Environment.CurrentManagedThreadId;

        public void Emit(Serilog.Events.LogEvent logEvent)
        {
            if (logEvent.Level >= Serilog.Events.LogEventLevel.Error && Environment.CurrentManagedThreadId == _thread)
            {
                Errors.Add(logEvent.RenderMessage() + " " + logEvent.Exception?.Message);
            }
        }
    }

    // A team site playlist's clip whose video is a hyper asset in its clip angle opens as a stream clip of that
    // asset, so the player is handed the asset's stream rather than no media, and its media sync caches that stream.
    [AvaloniaFact]
    public void A_linked_playlists_hyper_asset_clip_opens_as_a_stream_clip_of_its_asset()
    {
        using var editor = new SignedInEditor();
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        RunUntil(() => editor.Text("Practice reel"));
        var container = DependencyResolver.Container;
        var playlist = (global::LanvaLix.Editor.BasketballPlaylist)editor.Server.Client.Editor.Playlists.Get("playlist1", default).GetAwaiter().GetResult().Result;
        playlist.Clips = [new global::LanvaLix.Editor.BasketballPlaylistClip
        {
            Id = "event1", Iid = 1, Order = 1, Duration = 8000, Game = new global::LanvaLix.Sport.GameRef { Id = "game1", Date = DateTime.UtcNow },
            Angles = [new global::LanvaLix.Assets.VideoAngle
            {
                Angle = new global::LanvaLix.BasicMonikerRef { Name = "Clips" },
                VideoSources = [new global::LanvaLix.Assets.HyperAsset
                {
                    Asset = new global::LanvaLix.Assets.AssetRef { AssetId = "asset1" },
                    EventTimings = [new global::LanvaLix.Assets.EventTiming { StartTime = TimeSpan.FromSeconds(10), EndTime = TimeSpan.FromSeconds(18) }]
                }]
            }]
        }];
        var settings = Fake<IAppConfigurationService>(out _, (m, _) => m.Name == "get_CustomUriScheme" ? "pelberiaeditor" : null);
        var links = new UriHandler(container.GetService<IEventManager>(), container.GetService<ICommServiceDataDeserializer>(),
            container.GetService<ActivePanelManager>(), settings, container.GetService<IUserContext>(), container.GetService<IFileSystemHelper>());
        var syncJobs = new System.Collections.Concurrent.ConcurrentQueue<Pelberia.Client.Media.MediaSyncJob>();
        container.GetService<Pelberia.Client.Media.Interfaces.IMediaSyncService>().JobRegistered += syncJobs.Enqueue;

        Assert.True(links.Handle("pelberiaeditor:OpenEdit?playlistId=playlist1"));

        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        var pane = RunUntil(() => viewModel.BottomLeftPanelGroup.SelectedPanel as DynamicPaneViewModel)!;
        var rows = RunUntil(() => pane.Views.Select(v => v.Content).OfType<PlaylistPanelViewModel>().FirstOrDefault())!;
        var row = RunUntil(() => rows.ItemsProxy.OfType<StreamClipRowViewModel>().FirstOrDefault());
        Assert.Equal("asset1", row!.AssetID);
        // Its media sync downloads the asset's stream over the clip's range (not a failed job of an unknown content type).
        var download = RunUntil(() => syncJobs.OfType<Pelberia.Client.Media.DownloadHyperMediaSyncJob>().FirstOrDefault());
        Assert.Equal("asset1", download!.Asset.AssetID);
        Assert.True(download.Start <= 10000 && download.End >= 18000);
    }

    // A playlist row's # cell marks the row's own state: the play mark only on the clip in the player, the
    // corner mark only on a trimmed clip, the slide strip only on a slide, and its badges' tooltip over the state strips.
    [AvaloniaFact]
    public void A_playlist_rows_number_cell_marks_the_rows_own_state()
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
        DependencyResolver.Container.GetService<IEventManager>().GetEvent<Pelberia.Editor.Model.Events.OpenOrFocusEditEvent>()
            .Publish(new Pelberia.Editor.Model.Events.OpenOrFocusEditEventArgs("edit1", null, false, Pelberia.Editor.Model.PlaylistOpeningModes.None));
        var pane = RunUntil(() => viewModel.BottomLeftPanelGroup.SelectedPanel as DynamicPaneViewModel is { IsInitialized: true } p ? p : null)!;
        RunUntil(() => pane.View?.Content as PlaylistContentViewViewModel is { } p && p.ItemsProxy.Any() ? p : null);

        var playIcon = RunUntil(() => editor.Window.GetVisualDescendants().OfType<Avalonia.Controls.Shapes.Path>().FirstOrDefault(p => p.Name == "playIcon"))!;
        var row = (CustomerClipRowBaseViewModel)playIcon.DataContext!;
        var cell = playIcon.GetVisualAncestors().OfType<Grid>().First(g => g.Name == "root");
        var strips = cell.GetVisualDescendants().OfType<StackPanel>().First(p => p.MinWidth == 15);
        var corner = cell.GetVisualDescendants().OfType<Avalonia.Controls.Shapes.Path>().Last();
        Assert.Equal(row.IsActive, playIcon.IsVisible);
        Assert.False(row.HasTrimming);
        Assert.False(corner.IsVisible);
        Assert.Equal(row.BadgesToolTip, ToolTip.GetTip(strips));
        // The last strip, the green one, marks a slide (a clip has none).
        Assert.Equal(row.IsSlide, strips.Children.Last().IsVisible);
        Assert.Empty(editor.Errors);
    }
}
