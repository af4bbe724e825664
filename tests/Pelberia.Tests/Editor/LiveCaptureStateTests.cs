/*
 * Checks how live-capture state is tracked and how starting captures changes it. A hand-written
 * ILiveCaptureService feeds LiveCaptureStateService with immediate schedulers. The test edits its
 * running list and raises its change event by hand, then checks that an unchanged report raises
 * StateChanged only once and that running state and options can be read per asset id. A second
 * test builds LiveCaptureService over handlers that create asset view models and over a waiting
 * dialog that connects on show. It starts two captures in turn and checks that only the second is
 * listed as running.
 */
using System.Reactive.Concurrency;
using Pelberia.Client;
using Pelberia.Client.Media;
using Pelberia.Client.Media.Core.Utilities;
using Pelberia.Client.Media.Core.Utilities.VideoInfo;
using Pelberia.Client.Media.Interfaces;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Model;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.HyperAsset;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.LiveCapture;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.ViewModel;
using Pelberia.Editor.Services;
using Pelberia.SourceManager.VMS.Services;
using static Pelberia.Tests.VideoExpress.LoginViewModelTests;
using Pelberia.Vid.Sdk.Model.Encode;

namespace Pelberia.Tests.Editor;
using Asset = global::LanvaLix.Assets.Asset;

public class LiveCaptureStateTests
{
    /// <summary>
    /// The test edits Running directly and calls Changed to announce the edit. Every member outside
    /// running captures, paused captures and the change event throws NotSupportedException, so any
    /// use of them fails the test.
    /// </summary>
    private sealed class Captures : ILiveCaptureService
    {
        public List<LiveCaptureTask> Running = new();
        public event Action? LiveCaptureStateChanged;
        public void Changed() => LiveCaptureStateChanged?.Invoke();
        /// <summary>
        /// ToList answers a copy, so later edits to Running do not change a result already handed
        /// out.
        /// </summary>
        public Task<IEnumerable<LiveCaptureTask>> GetRunningLiveCaptures() => Task.FromResult<IEnumerable<LiveCaptureTask>>(Running.ToList());
        /// <summary>
        /// No capture is ever paused here; the paused set is always empty.
        /// </summary>
        public Task<IEnumerable<LiveCaptureTask>> GetPausedLiveCaptures() => Task.FromResult(Enumerable.Empty<LiveCaptureTask>());
        public IObservable<ulong> MemoryUsage => throw new NotSupportedException();
        public Task<Asset> StartLiveCapture(string assetName, DateTime recordingDate, IngestionSource source, IngestionSource audioSource, GameType gameType, string? assignedGameId, object? assignedGame, bool doUploadToCloud, bool startCapturePerformanceMode, Uri? rtmpServerUrl) => throw new NotSupportedException();
        public Task<Asset> StartImport(string assetName, DateTime recordingDate, GameType gameType, string? assignedGameId, object? assignedGame, bool doUploadToCloud, string sourceFilePath, bool? videoOnly, bool isTransmux, bool convertToHls) => throw new NotSupportedException();
        public Task StopLiveCapture(string assetId) => throw new NotSupportedException();
        public Task ContinueLateImportOrStartConvert(AssetViewModel assetViewModel, Asset asset, string sourceFilePath, bool? videoOnly, bool isTransmux) => throw new NotSupportedException();
        public Task PauseLiveCapture(string assetId) => throw new NotSupportedException();
        public Task ResumeLiveCapture(string assetId) => throw new NotSupportedException();
    }

    [Fact]
    public void A_repeated_report_of_the_same_running_captures_raises_no_second_change()
    {
        var captures = new Captures();
        using var state = new LiveCaptureStateService(captures, new ImmediateSchedulers());
        var changes = 0;
        // Counts every StateChanged emission; the subscription is disposed with the test.
        using var _ = state.StateChanged.Subscribe(_ => changes++);

        // The options' single argument is true, and the last assertion reads it back as
        // StartCapturePerformanceMode.
        captures.Running.Add(new LiveCaptureTask("a1", new LiveCaptureOptions(true)));
        captures.Changed();
        // The second report carries the same single capture "a1", so the expected count of 1 means
        // an unchanged list raises no new change.
        captures.Changed();

        Assert.Equal(1, changes);
        Assert.True(state.CheckIsLiveCaptureRunning("a1"));
        Assert.True(state.GetLiveCaptureOptions("a1").StartCapturePerformanceMode);
    }

    // The capture's collaborators as far as a start uses them: the waiting dialog connects at once.
    private sealed class ConnectingDialogs : IWaitingConnectionService, IWaitingDialog
    {
        /// <summary>
        /// Each call answers a new dialog, so each start gets its own OnInit and OnWait.
        /// </summary>
        public IWaitingDialog CreateWaitingDialog() => new ConnectingDialogs();
        public string? BusyText { get; set; }
        public string AssetId { get; set; } = "";
        public Func<Task>? OnInit { get; set; }
        public Func<Task>? OnWait { get; set; }
        /// <summary>
        /// Show runs OnInit and then OnWait and reports true; if the caller set neither, the
        /// null-forgiving calls throw.
        /// </summary>
        public async Task<bool> Show() { await OnInit!(); await OnWait!(); return true; }
        public Task Close() => Task.CompletedTask;
    }

    /// <summary>
    /// An ingestion source whose device carries the local RTMP stream name and which reports itself
    /// supported.
    /// </summary>
    private sealed class LocalRtmp : IngestionSource
    {
        public override Device Device { get; } = new Device { Name = DeviceNameConstants.LocalRtmpStream };
        public override bool IsSupported { get; set; } = true;
    }

    [Fact]
    public async Task A_capture_started_while_an_earlier_one_is_still_held_becomes_the_running_capture()
    {
        // The handler returns true for RegisterJob and null for every other method.
        var jobs = Fake<IMediaSyncService>(out _, (m, _) => m.Name == nameof(IMediaSyncService.RegisterJob) ? true : null);
        var assets = Fake<IAssetManager>(out _, (m, a) =>
        {
            if (m.Name != nameof(IAssetManager.CreateAsync)) return null;
            // CreateAsync's first argument is the asset and its second an optional callback, which
            // is run with the new view model before the model is returned.
            var model = new AssetViewModel((Asset)a[0], new AssetOperationsMonitor());
            ((Action<AssetViewModel>?)a[1])?.Invoke(model);
            return Task.FromResult(model);
        });
        // The fourth collaborator is passed as null!.
        var service = new LiveCaptureService(jobs, assets, new ConnectingDialogs(), null!, Fake<IMediaFileAnalyzer>(out _));

        // Both starts use the same source, game type and flags; only the asset name differs.
        Task<Asset> Start(string name) => service.StartLiveCapture(name, DateTime.Now, new LocalRtmp(), new NoneAudioIngestionSource(),
            GameType.Practice, null!, null!, false, false, null!);
        await Start("First");
        var second = await Start("Second");

        Assert.NotNull(second);
        // Assert.Single requires exactly one running capture, and its id must be the second
        // start's asset.
        Assert.Equal(second.AssetId, Assert.Single(await service.GetRunningLiveCaptures()).AssetId);
    }
}
