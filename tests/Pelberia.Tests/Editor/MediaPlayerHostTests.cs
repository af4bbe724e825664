/*
 * Tests the Editor's media player host and playback view models under Avalonia's headless
 * platform. PlayerContainer swaps a container into the static DependencyResolver, with every
 * view's player recorded by a playback service. DispatchProxy-based Null services answer defaults
 * for collaborators the tests don't exercise. The headless tests show a presenter in a window,
 * load content into the recorded players and check the host's size and which view is visible. They
 * restore the previous container in finally. The remaining tests drive slide playback on a
 * HistoricalScheduler, rate preservation through MediaPlaybackService, and undocking from the
 * theater full-screen mode.
 */
using System.Reactive.Concurrency;
using System.Reflection;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Pelberia.Editor;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Events.Reactive;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Infrastructure.Services.Media.Lookup;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Model.Playback;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Content;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.View.Controls;
using Pelberia.Editor.View.Media;
using Pelberia.Editor.ViewModel.Media;
using Pelberia.Editor.ViewModel.ViewModel.Media;
using Pelberia.VideoPlayer.FFME.Avalonia;
using Pelberia.Data.Web;
using IDispatcher = Pelberia.Editor.Services.Interfaces.IDispatcher;

namespace Pelberia.Tests.Editor;

public class MediaPlayerHostTests
{
    /// <summary>Answers every call with the default of its return type.</summary>
    public class NullService : DispatchProxy
    {
        /// <summary>
        /// Value-type returns other than void get a fresh default from Activator.CreateInstance (0,
        /// false); reference types and void get null.
        /// </summary>
        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args) =>
            targetMethod!.ReturnType.IsValueType && targetMethod.ReturnType != typeof(void)
                ? Activator.CreateInstance(targetMethod.ReturnType)
                : null;
    }

    /// <summary>
    /// DispatchProxy.Create requires T to be an interface. The helper is internal static so
    /// PlaybackBridgeTests can import it with using static.
    /// </summary>
    internal static T Null<T>() where T : class => DispatchProxy.Create<T, NullService>();

    /// <summary>
    /// Keeps each registered player in registration order. ActivePlayer never emits, and
    /// TryGetForRateToggle always reports false with a zero rate.
    /// </summary>
    private sealed class RecordingPlaybackService : IMediaPlaybackService
    {
        public List<IMediaPlayer> Players { get; } = new();
        public void RegisterPlayer(IMediaPlayer player) => Players.Add(player);
        public void RegisterControlPanel(IMediaControlPanel controlPanel) { }
        public IObservable<IMediaPlayerControlState> ActivePlayer => System.Reactive.Linq.Observable.Never<IMediaPlayerControlState>();
        public bool TryGetForRateToggle(out double playbackRate, out bool isPausedByUser)
        {
            playbackRate = 0;
            isPausedByUser = false;
            return false;
        }
    }

    /// <summary>
    /// Playback runs from 0 to the given duration in milliseconds; the id is always "c1" and no
    /// trimming is accepted.
    /// </summary>
    private class Clip(ulong duration) : IPlaybackContent
    {
        public string Title => "clip";
        public MediaContentType ContentType => default;
        public bool CanTrim => false;
        public bool CanSwitchPlayerMode => false;
        public bool CanStartLate => false;
        public string Id => "c1";
        public IEnumerable<TrimmingBase> GetTrimmings() => [];
        public bool SetTrimming(TrimmingBase trimming, double? sourceLength) => false;
        public ulong GetPlaybackStartTime() => 0;
        public ulong GetPlaybackEndTime() => duration;
    }

    /// <summary>
    /// Duration repeats the playback end time. The cache path names a png the tests never create,
    /// while HasImage still reports true.
    /// </summary>
    private sealed class Slide(ulong length) : Clip(length), ISlideResourceContent
    {
        public string Comments => string.Empty;
        public ulong? InPointTime => null;
        public ulong? OutPointTime => null;
        public ulong? MediaInPointTime => null;
        public ulong? MediaOutPointTime => null;
        public ulong? Duration => GetPlaybackEndTime();
        public string GetCachePath() => "missing-slide.png";
        public IResourceMediaSource GetMediaSource() => null!;
        public bool HasImage => true;
        public Guid SlideId { get; } = Guid.NewGuid();
        public string ImageType => "png";
    }

    /// <summary>The host's players over the FFME stand-in, as the Editor registers them.</summary>
    private static SplatDependencyInjectionContainer PlayerContainer(out RecordingPlaybackService playback)
    {
        // Event manager, playback service, status text view model and Null services are
        // singletons, so every resolve shares them.
        var container = new SplatDependencyInjectionContainer();
        var events = new ReactiveEventManager();
        // The out parameter is the same instance the container hands out, so the test sees each
        // player a view registers on creation.
        var players = playback = new RecordingPlaybackService();
        container.RegisterSingleton<IEventManager>(() => events);
        container.RegisterSingleton<IMediaPlaybackService>(() => players);
        container.RegisterSingleton(() => new VideoPlayerStatusTextViewModel(events, Null<IDispatcher>(),
            new MediaPlayerPositionService(events), Null<IUniversalTimer>()));
        container.RegisterSingleton<IHyperManagerService>(Null<IHyperManagerService>);
        container.RegisterSingleton<IHttpClientBuilder>(Null<IHttpClientBuilder>);
        container.RegisterSingleton<IOnline>(Null<IOnline>);
        // Transient, so each resolve builds its own engine, adapter and control view.
        container.RegisterTransient<IVideoPlayerControlView<Control>>(() =>
        {
            // Automatic logging and HLS caching are turned off.
            var engine = new FFMEVideoPlayerAvalonia(automaticLogging: false, hlsCaching: false);
            var control = new FFMEVideoPlayerAdapter(engine, events, Null<IAppConfigurationService>(), Null<IDispatcher>());
            return new VideoPlayerControlView<Control>(control, (Control)engine.Control);
        });
        return container;
    }

    // The host's size is the rectangle the player's media element draws its video in: the drawing
    // canvas over the player and the zoom lens take it (the element's bitmap, 1000x1000 until a frame
    // is decoded, fits 450x450 in an 800x450 window).
    [AvaloniaFact]
    public async Task The_host_takes_the_size_of_the_video_its_player_draws()
    {
        // DependencyResolver.Container is static; the previous one is put back in finally even
        // when an assertion fails.
        var previous = DependencyResolver.Container;
        DependencyResolver.Container = PlayerContainer(out var playback);
        try
        {
            var presenter = new MediaPlayerHostPresenter();
            presenter.Children.Add(new Pelberia.Editor.View.Media.VideoPlayer { IsVisible = false });
            var window = new Window { Content = presenter, Width = 800, Height = 450 };
            // Showing the window builds the video player view, which registers exactly one player,
            // as Single below requires.
            window.Show();

            await playback.Players.Single().LoadContentAsync(new MediaPlayerContent<IPlaybackContent> { Content = new Clip(5000), AutoPlay = false });
            // Each round runs queued UI jobs and forces one render tick; the final job run settles
            // what the last tick queued before the host is read.
            for (var frame = 0; frame < 2; frame++)
            {
                Dispatcher.UIThread.RunJobs();
                AvaloniaHeadlessPlatform.ForceRenderTimerTick();
            }
            Dispatcher.UIThread.RunJobs();

            var host = (MediaPlayerHostViewModel)presenter.DataContext!;
            // The 1000x1000 bitmap scaled to fit 800x450 takes the smaller factor, min(800/1000,
            // 450/1000) = 0.45, giving 450x450.
            Assert.Equal((450d, 450d), (host.Width, host.Height));
            window.Close();
        }
        finally
        {
            DependencyResolver.Container = previous;
        }
    }

    // The host shows the slide player for a slide and the video player for any other content.
    [AvaloniaFact]
    public async Task Loading_a_slide_or_a_video_shows_its_own_player_in_the_host()
    {
        // The container is built before the static slot is swapped, so the finally block can
        // restore the previous one.
        var container = PlayerContainer(out var playback);
        var previous = DependencyResolver.Container;
        DependencyResolver.Container = container;
        try
        {
            var slideView = new SlidePlayer { IsVisible = false };
            var videoView = new Pelberia.Editor.View.Media.VideoPlayer { IsVisible = false };
            var presenter = new MediaPlayerHostPresenter();
            presenter.Children.Add(slideView);
            presenter.Children.Add(videoView);
            var window = new Window { Content = presenter };
            window.Show();

            // One player per view: the slide view and the video view each registered their own.
            Assert.Equal(2, playback.Players.Count);
            var slide = new Slide(5000);
            var clip = new Clip(5000);
            // Single asserts that exactly one registered player handles each content type.
            var slidePlayer = playback.Players.Single(p => p.CanHandle(slide));
            var videoPlayer = playback.Players.Single(p => p.CanHandle(clip));

            await slidePlayer.LoadContentAsync(new MediaPlayerContent<IPlaybackContent> { Content = slide, AutoPlay = false });
            Dispatcher.UIThread.RunJobs();
            Assert.True(slideView.IsVisible);
            Assert.False(videoView.IsVisible);
            // The slide player's duration is the slide's playback end time, 5000 ms.
            Assert.Equal(5000, slidePlayer.Duration);

            await videoPlayer.LoadContentAsync(new MediaPlayerContent<IPlaybackContent> { Content = clip, AutoPlay = false });
            Dispatcher.UIThread.RunJobs();
            // Loading the video into its player shows that view and hides the slide view again.
            Assert.True(videoView.IsVisible);
            Assert.False(slideView.IsVisible);
            window.Close();
        }
        finally
        {
            DependencyResolver.Container = previous;
        }
    }

    // A clip the playlist loads keeps the player's playback rate (the first load starts at the normal rate).
    [Fact]
    public async Task A_clip_loaded_by_the_playlist_keeps_the_players_rate()
    {
        // On a HistoricalScheduler, slide time moves only when a test advances it; here it never
        // does.
        var player = new SlidePlayerViewModel(new ReactiveEventManager(), new HistoricalScheduler());
        // All of the service's other collaborators are Null proxies.
        var service = new MediaPlaybackService(new ReactiveEventManager(), Null<IDispatcher>(), Null<IStatsReportingService>(), Null<ISessionPlaybackRatePreference>());
        service.RegisterPlayer(player);
        service.RegisterControlPanel(Null<IMediaControlPanel>());
        // Each load asks to keep the player's current rate rather than reset it.
        MediaPlayerLoadContentEventArgs Load(Slide slide) => new(StreamPlaybackMode.Single) { Content = slide, AutoPlay = false, PlaybackRateBehaviorMode = PlaybackRateBehaviorMode.PreservePlaybackRate };

        await service.MediaPlayerLoadContentHandler(Load(new Slide(2000)));
        // The first load leaves the rate at the normal 1.
        Assert.Equal(1, player.PlaybackRate);
        player.SetRate(2);
        await service.MediaPlayerLoadContentHandler(Load(new Slide(3000)));
        // The second load keeps the rate of 2 set in between and takes the new slide's 3000 ms
        // duration.
        Assert.Equal((2d, 3000d), (player.PlaybackRate, player.Duration));
    }

    // A playing slide runs its clock to the end and stops there; a marker that pauses stops the clock on it.
    [Fact]
    public async Task A_slide_plays_to_its_end_and_pauses_on_a_pausing_marker()
    {
        var clock = new HistoricalScheduler();
        var player = new SlidePlayerViewModel(new ReactiveEventManager(), clock);
        var ended = 0;
        VideoTimelineMarker? hit = null;
        player.MediaEnded += () => ended++;
        player.MarkerHit += m => hit = m;

        await player.LoadContentAsync(new MediaPlayerContent<IPlaybackContent> { Content = new Slide(2000), AutoPlay = true });
        Assert.Equal(MediaState.Playing, player.CurrentState);
        // Three seconds pass against a 2000 ms slide: the position stops at 2000, MediaEnded fires
        // once, and the player pauses.
        clock.AdvanceBy(TimeSpan.FromSeconds(3));
        Assert.Equal((2000d, 1, MediaState.Paused), (player.Position, ended, player.CurrentState));

        // An active marker at 1000 ms that pauses when hit.
        player.SetMarker(new VideoTimelineMarker { Type = "stop", Time = TimeSpan.FromMilliseconds(1000), IsActive = true, PauseWhenHit = true });
        player.Replay(true);
        clock.AdvanceBy(TimeSpan.FromSeconds(3));
        Assert.Equal("stop", hit?.Type);
        // After the replay and another 3 s, the clock stops on the marker at 1000 ms. MediaEnded
        // is not raised again, so the count stays 1.
        Assert.Equal((1000d, 1, MediaState.Paused), (player.Position, ended, player.CurrentState));
    }

    // The player is undocked in the full screen theater: full screen goes on with the navigation and
    // the status bar that an undocked player keeps.
    [Fact]
    public void Undocking_the_player_in_the_full_screen_theater_keeps_navigation_and_status_bar()
    {
        var events = new ReactiveEventManager();
        bool? statusBar = null;
        // Keeps the last CanShow the status bar event carries; it stays null if none is raised.
        events.GetEvent<StatusBarVisibilityEvent>().Subscribe(args => statusBar = args.CanShow);
        var placement = new MediaPlayerPositionService(events);
        placement.SetViewMode(AppViewMode.TheaterFullScreen);

        placement.Undock();

        // Undocking turns TheaterFullScreen into FullScreen, keeps navigation on, and raises a
        // status bar event allowing the bar.
        Assert.Equal((AppViewMode.FullScreen, true, true), (placement.ViewMode, placement.IsFullScreenNavigation, statusBar));
    }
}
