using Avalonia.Headless.XUnit;
using Avalonia.VisualTree;
using LanvaLix.Editor;
using Pelberia.Editor;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.ViewModel;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Panels;
using SkiaSharp;

using static Pelberia.Tests.EditorApp.MainWindowAfterSignInTests;

namespace Pelberia.Tests.EditorApp;

// A game's timeline (the team's timeline of its video) as the signed-in Editor opens it.
public class GameTimelineTests
{
    // A bookmark of the game timeline is drawn on its time band: the timeline's presenter paints the layer its
    // markers (bookmarks, segment pins, the playhead) draw on, not only the background one.
    [AvaloniaFact]
    public void A_game_timelines_bookmark_is_drawn_on_its_time_band()
    {
        using var editor = SignedIn();
        var pane = OpenGameTimeline(editor, PresentationViewType.Timeline);
        var timeline = RunUntil(() => pane.View.Content is TimelineContentViewViewModel { TimelinePanel.IsLoading: false } t ? t.TimelinePanel.Timeline : null)!;
        var presenter = RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Editor.View.Controls.TimelinePresenter>().FirstOrDefault(p => p.Bounds.Width > 0))!;
        // The new timeline has no video here: its length is given.
        timeline.Timing.Duration = 60000;
        timeline.Bookmarks.Add(new Mark(30000));
        var root = (Pelberia.Client.Skia.Layout.View)typeof(Pelberia.Client.Controls.Avalonia.BitmapViewPresenter)
            .GetProperty("View", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!.GetValue(presenter)!;
        var marker = RunUntil(() => Views(root).OfType<Pelberia.Client.Controls.Timeline.Views.BookmarkView>().FirstOrDefault(v => v.AbsoluteFrame.Width > 0))!;

        // The presenter records each of its layers as Avalonia renders it; here they are painted into a bitmap, once the
        // timeline is laid out, and the marker's outline shows over the band inside it.
        var layers = (System.Collections.IEnumerable)typeof(Pelberia.Client.Controls.Avalonia.SKElementCustom)
            .GetProperty("Layers", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!.GetValue(presenter)!;
        bool Drawn()
        {
            using var bitmap = new SKBitmap((int)presenter.Bounds.Width, (int)presenter.Bounds.Height);
            using (var canvas = new SKCanvas(bitmap))
            {
                foreach (var layer in layers)
                {
                    presenter.OnPaintCanvas(canvas, bitmap.Info, (Pelberia.Client.Skia.Layout.RenderLayerType)layer.GetType().GetProperty("Type")!.GetValue(layer)!);
                }
            }
            var frame = marker.AbsoluteFrame;
            var inside = bitmap.GetPixel((int)frame.Left + 2, (int)frame.Top + 3);
            return inside.Alpha > 0 && inside != bitmap.GetPixel((int)frame.Left, (int)frame.Top + 3);
        }
        Assert.NotNull(RunUntil(() => Drawn() ? marker : null));
        Assert.Empty(editor.Errors);
    }

    // A clip that an XML import (the pane menu's Import) adds to a game timeline (its sources the timeline's asset, no file) is a stream
    // clip of that asset, so the timeline places it at its start in the asset and its media sync finds the asset.
    [AvaloniaFact]
    public void A_clip_imported_from_xml_into_a_game_timeline_is_a_stream_clip_of_its_asset()
    {
        using var editor = SignedIn();
        var clip = new Pelberia.Data.CustomerClipState(new EditorClip
        {
            CustomerClip = new CustomerClip
            {
                Title = "Clip 1", Timings = new ClipTimings { StartIn = 40000, StartOut = 50000 },
                MediaSources = [new MediaSource { MediaIdentifier = "asset1", SourceType = MediaSourceType.Video }, new MediaSource { MediaIdentifier = "asset1", SourceType = MediaSourceType.HyperAsset }]
            },
            Tags = []
        });

        var row = Assert.IsType<StreamClipRowViewModel>(DependencyResolver.Container.GetService<IPlaylistRowFactory>().Create(clip, null));

        Assert.Equal("asset1", row.GetMediaSource().AssetRef.AssetID);
        Assert.Equal(40000ul, row.GetPlaybackStartTime());
        Assert.Empty(editor.Errors);
    }

    // The servers' stored clips of the game timeline Harbor City vs Bayside are clips of its asset, so the timeline
    // places them at their start in the asset (First basket at 0:20), not at 0:00.
    [AvaloniaFact]
    public void A_stored_game_timeline_clip_is_a_stream_clip_of_its_asset()
    {
        using var editor = SignedIn();
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(dir.FullName, "stubs", "Servers", "Data", "editor.json"))) dir = dir.Parent!;
        var stored = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(dir.FullName, "stubs", "Servers", "Data", "editor.json")))["clips"]!
            .Single(c => (string?)c["Id"] == "c-timeline-2");
        var clip = new Pelberia.Data.CustomerClipState(new EditorClip { CustomerClip = stored.ToObject<CustomerClip>()!, Tags = [] });

        var row = Assert.IsType<StreamClipRowViewModel>(DependencyResolver.Container.GetService<IPlaylistRowFactory>().Create(clip, null));

        Assert.Equal("5b1d7c2e-9a34-4f6e-8c21-7d0e4a6b9f13", row.GetMediaSource().AssetRef.AssetID);
        Assert.Equal(20000ul, row.GetPlaybackStartTime());
        Assert.Empty(editor.Errors);
    }

    // A game clip's copy (the one an export writes) keeps the game date its sports data read, so the exported
    // Date column shows what the playlist row shows.
    [AvaloniaFact]
    public void A_copied_game_clip_keeps_its_game_date()
    {
        using var editor = SignedIn();
        var clip = new EditorClip { CustomerClip = new CustomerClip { Id = "clip1", Game = new global::LanvaLix.Sport.GameRef { Date = new DateTime(2026, 11, 20) } }, Tags = [] };
        var row = DependencyResolver.Container.GetService<Pelberia.Editor.ViewModel.Services.IContentHelper>().GetCustomerClipRowsFromClips([clip], null).Single();

        var copy = row.Clone();

        Assert.Equal(new DateTime(2026, 11, 20), ((Pelberia.Editor.Services.Sport.IBasketballSportsContent)copy.SportsData).Date);
        Assert.Empty(editor.Errors);
    }

    // A hockey game clip's result becomes one tag of it, however often the clip is processed (each load of its rows).
    [Fact]
    public void A_hockey_clip_processed_again_keeps_one_result_tag()
    {
        var hierarchies = Pelberia.Tests.VideoExpress.LoginViewModelTests.Fake<Pelberia.Client.Controls.Tagging.Hierarchy.ITagHierarchyRepository>(out _, (m, _) =>
            m.Name == "Get" && m.GetParameters().Length == 0 ? new[] { new Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy.TagHierarchy("h1", "User Tags", null, null) } : null);
        var adapter = new Pelberia.Editor.Services.Sports.HockeySportsContentAdapter(Pelberia.Tests.VideoExpress.LoginViewModelTests.Fake<Pelberia.Data.OfflineSupport.IdFactory>(out _, (_, _) => "t1"), hierarchies);
        var clip = new Pelberia.Data.CustomerClipState(new EditorClip { CustomerClip = new CustomerClip { Id = "clip1", EventData = new Dictionary<string, object> { ["result"] = "Goal" } } });

        adapter.Process(clip);
        adapter.Process(clip);

        Assert.Equal("Goal", Assert.Single(clip.Data.Tags).Text);
    }

    // The game timeline's Matrix view shows the rows of its clips' tags (a clip tagged 3 Pts Attempt and 3 Pts Made),
    // not the notice that no clip holds tags.
    [AvaloniaFact]
    public void A_game_timelines_matrix_view_shows_its_clips_tags()
    {
        using var editor = new SignedInEditor(signIn: false);
        var basketball = new global::LanvaLix.DocumentRef { Id = "570aaedc46c5d11de0f8c0bc" };
        editor.Server.Keep(new global::LanvaLix.Sport.Sport { Id = basketball.Id, Name = "Basketball" });
        editor.Server.Keep(new global::LanvaLix.Sport.League { Id = "league", Iid = 12, Name = "League", Sport = basketball });
        var login = (IdentityServerLoginDialogViewModel)editor.Dialogs.GetAllDialogs().Last();
        login.OnBrowserNavigated(new Uri(login.RedirectUri + "?code=signed-in"));
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        var outcomes = "5e456a29663c6b5fc446a61f";
        editor.Server.Keep(new EditorPlaylist { Items = new global::LanvaLix.PagedResponse<EditorClip>([new EditorClip
        {
            CustomerClip = new CustomerClip { Id = "clip1", Title = "First basket", Edit = new global::LanvaLix.DocumentRef { Id = "edit1" }, Timings = new ClipTimings { StartIn = 1000, StartOut = 5000 } },
            Tags = [new global::LanvaLix.Tagging.EventTag { Text = "3 Pts Attempt", TagHierarchyId = outcomes, NodeId = "5e456a24cdfb44a81c4b2c40" },
                new global::LanvaLix.Tagging.EventTag { Text = "3 Pts Made", TagHierarchyId = outcomes, NodeId = "5e456a24cdfb44a81c4b2c42" }]
        }], 1) });

        var pane = OpenGameTimeline(editor, PresentationViewType.Matrix);

        var matrix = RunUntil(() => pane.View.Content is MatrixContentViewViewModel m && m.MatrixPanel.Timeline.Columns.Any(c => c.Title == "3 Pts Made") ? m.MatrixPanel.Timeline : null);
        Assert.NotNull(matrix);
        Assert.NotEqual(matrix!.EmptyText, matrix.EmptyStateText);
        Assert.Empty(editor.Errors);
    }

    // A tag added to a game timeline's clip (the Timeline view's Add Tags stores it) shows at once on the clip's row
    // in the edit's open playlist, as a removed one goes at once.
    [AvaloniaFact]
    public void A_tag_added_to_a_clip_shows_in_the_open_playlist()
    {
        using var editor = new SignedInEditor(signIn: false);
        var basketball = new global::LanvaLix.DocumentRef { Id = "570aaedc46c5d11de0f8c0bc" };
        editor.Server.Keep(new global::LanvaLix.Sport.Sport { Id = basketball.Id, Name = "Basketball" });
        editor.Server.Keep(new global::LanvaLix.Sport.League { Id = "league", Iid = 12, Name = "League", Sport = basketball });
        var login = (IdentityServerLoginDialogViewModel)editor.Dialogs.GetAllDialogs().Last();
        login.OnBrowserNavigated(new Uri(login.RedirectUri + "?code=signed-in"));
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        var play = new global::LanvaLix.Sport.SportEventRef { Id = "ev-1", Iid = 9001, Type = "possession" };
        editor.Server.Keep(new EditorPlaylist { Items = new global::LanvaLix.PagedResponse<EditorClip>([new EditorClip
        {
            CustomerClip = new CustomerClip { Id = "clip1", Title = "Opening tip", Edit = new global::LanvaLix.DocumentRef { Id = "edit1" }, Event = play, Timings = new ClipTimings { StartOut = 12000 },
                MediaSources = [new MediaSource { MediaIdentifier = "asset1", SourceType = MediaSourceType.Video }] },
            Tags = []
        }], 1) });
        var pane = OpenGameTimeline(editor, PresentationViewType.Playlist);
        var row = RunUntil(() => pane.Views.Select(v => v.Content).OfType<PlaylistPanelViewModel>().FirstOrDefault()?.ItemsProxy
            .OfType<Pelberia.Editor.Model.Content.Interfaces.ITaggableContent>().FirstOrDefault())!;

        // The store's awaits may go on on the UI thread, so it runs on while the test waits.
        var added = DependencyResolver.Get<Pelberia.Data.Commands.IDataAggregator>().EventTags
            .Add(new global::LanvaLix.Tagging.EventTag { Text = "QA check", IsUserTag = true, Event = play });
        RunUntil(() => added.IsCompleted ? added : null)!.GetAwaiter().GetResult();

        Assert.NotNull(RunUntil(() => row.Tags.FirstOrDefault(t => t.Text == "QA check")));
        Assert.Empty(editor.Errors);
    }

    private sealed class Mark(double position) : Pelberia.Client.Controls.Timeline.ViewModels.BookmarkViewModel(position)
    {
        public override string Id => "mark";
        public override string AssetId => "asset1";
        public override double PositionInInterval { get; set; }
    }

    private static IEnumerable<Pelberia.Client.Skia.Layout.View> Views(Pelberia.Client.Skia.Layout.View view) =>
        view is Pelberia.Client.Skia.Layout.BaseContainer container
            ? container.Children.ToList().SelectMany(Views).Prepend(view)
            : [view];

    private static DynamicPaneViewModel OpenGameTimeline(SignedInEditor editor, PresentationViewType viewType)
    {
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        DependencyResolver.Container.GetService<IEventManager>().Raise<CreateNewEditEvent, EditDataEventArgs>(
            new EditDataEventArgs(EditType.TeamSourceEdit) { Title = "Harbor City vs Bayside" });
        var pane = RunUntil(() => viewModel.BottomLeftPanelGroup.SelectedPanel as DynamicPaneViewModel)!;
        pane.View = RunUntil(() => pane.Views.FirstOrDefault(v => v.ViewType == viewType))!;
        return pane;
    }

    private static SignedInEditor SignedIn()
    {
        var editor = new SignedInEditor();
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        RunUntil(() => editor.Text("Practice reel"));
        return editor;
    }
}
