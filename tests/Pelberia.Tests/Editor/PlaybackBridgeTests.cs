using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Pelberia.Data.Web;
using Pelberia.Editor.App.Services;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Events.Reactive;
using Pelberia.Editor.Infrastructure.Services.Media.Lookup;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Model.Playback;
using Pelberia.Editor.Service.Playback;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Media;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.VideoPlayer.FFME.Avalonia;

using static Pelberia.Tests.Editor.MediaPlayerHostTests;

namespace Pelberia.Tests.Editor;

public class PlaybackBridgeTests
{
    private sealed class LocalFile(string path) : IResourceContent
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
        public ulong GetPlaybackEndTime() => 5000;
        public string GetCachePath() => path;
        public IResourceMediaSource GetMediaSource() => null!;
    }

    // The Editor's video player opens a local file through the bridge's own provider factory: the
    // file reaches the player (which, with no engine to play it, reports it failed), and the bridge
    // does not report the media as unloadable.
    [AvaloniaFact]
    public async Task Opening_a_local_file_reaches_the_factory_provider_and_the_player()
    {
        var file = Path.GetTempFileName();
        try
        {
            var events = new ReactiveEventManager();
            var engine = new FFMEVideoPlayerAvalonia(automaticLogging: false, hlsCaching: false);
            var control = new FFMEVideoPlayerAdapter(engine, events, Null<IAppConfigurationService>(), new WindowsDispatcher());
            var bridge = new PlaybackBridge(events, control, Null<IHyperManagerService>(), Null<IHttpClientBuilder>(), Null<IOnline>());
            var player = new VideoPlayerViewModel(events, control, bridge);
            var failed = 0;
            var statuses = new List<string>();
            player.MediaFailed += () => failed++;
            events.GetEvent<StatusInfoEvent>().Subscribe(e => statuses.Add(e.InfoMessage));

            await player.LoadContentAsync(new MediaPlayerContent<IPlaybackContent> { Content = new LocalFile(file), AutoPlay = false });
            Dispatcher.UIThread.RunJobs();

            Assert.Equal(1, failed);
            Assert.DoesNotContain(statuses, s => s.StartsWith("Cannot load media"));
        }
        finally
        {
            File.Delete(file);
        }
    }

    // After a seek into a clip, the edit's timeline skips the player's positions of that clip still far from the
    // seek target (those of earlier queued seeks), so the playhead does not jump back, and follows once one near it comes.
    [Fact]
    public void A_position_far_from_a_pending_seek_is_skipped_and_one_near_it_is_applied()
    {
        var events = new ReactiveEventManager();
        var clip = new LocalFile("clip.mp4");
        var updates = 0;
        using var updater = new SeekingAwarePositionUpdater(events, () => true, () => updates++);
        updater.Subscribe();

        events.Raise<MediaPlayerContentSeekingEvent, MediaPlayerContentSeekingEventArgs>(new(clip, new SeekToTime(true, 60000)));
        updater.UpdatePosition(2000, clip);
        Assert.Equal(0, updates);

        updater.UpdatePosition(60200, clip);
        Assert.Equal(1, updates);
    }
}
