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
using Pelberia.Vid.Sdk.Model.Encode;

namespace Pelberia.Tests.Editor;
using Asset = global::LanvaLix.Assets.Asset;

public class LiveCaptureStateTests
{
    private sealed class Captures : ILiveCaptureService
    {
        public List<LiveCaptureTask> Running = new();
        public event Action? LiveCaptureStateChanged;
        public void Changed() => LiveCaptureStateChanged?.Invoke();
        public Task<IEnumerable<LiveCaptureTask>> GetRunningLiveCaptures() => Task.FromResult<IEnumerable<LiveCaptureTask>>(Running.ToList());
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
        using var _ = state.StateChanged.Subscribe(_ => changes++);

        captures.Running.Add(new LiveCaptureTask("a1", new LiveCaptureOptions(true)));
        captures.Changed();
        captures.Changed();

        Assert.Equal(1, changes);
        Assert.True(state.CheckIsLiveCaptureRunning("a1"));
        Assert.True(state.GetLiveCaptureOptions("a1").StartCapturePerformanceMode);
    }

    // The capture's collaborators as far as a start uses them: the waiting dialog connects at once.
    private sealed class ConnectingDialogs : IWaitingConnectionService, IWaitingDialog
    {
        public IWaitingDialog CreateWaitingDialog() => new ConnectingDialogs();
        public string? BusyText { get; set; }
        public string AssetId { get; set; } = "";
        public Func<Task>? OnInit { get; set; }
        public Func<Task>? OnWait { get; set; }
        public async Task<bool> Show() { await OnInit!(); await OnWait!(); return true; }
        public Task Close() => Task.CompletedTask;
    }

    private sealed class Assets : IAssetManager
    {
        public int AssetsCount => 0;
        public IObservable<DynamicData.IChangeSet<AssetViewModel, string>> Connect() => throw new NotSupportedException();
        public event Action? Reloading { add { } remove { } }
        public event Action? Reloaded { add { } remove { } }
        public Task<AssetViewModel?> LoadAsync(string assetId, CancellationToken token = default) => throw new NotSupportedException();
        public Task<AssetViewModel> CreateAsync(Asset asset, Action<AssetViewModel>? postCreate = default, CancellationToken token = default)
        {
            var model = new AssetViewModel(asset, new AssetOperationsMonitor());
            postCreate?.Invoke(model);
            return Task.FromResult(model);
        }
        public Task DeleteRemoteAsync(AssetViewModel assetModel, CancellationToken token = default) => Task.CompletedTask;
        public Task DeleteLocalAsync(AssetViewModel assetModel, CancellationToken token = default) => Task.CompletedTask;
        public Task DeleteLocalAndRemoteAsync(AssetViewModel assetModel, CancellationToken token = default) => Task.CompletedTask;
        public Task RefreshAsync(AssetViewModel assetModel, CancellationToken token = default) => Task.CompletedTask;
        public Task RefreshAsync(IEnumerable<AssetViewModel> assetModels, CancellationToken token = default) => Task.CompletedTask;
        public Task UpdateAsync(AssetViewModel assetModel, Action<Asset> update, CancellationToken token = default) => throw new NotSupportedException();
        public Task ReloadAsync(bool availableOnly, CancellationToken token = default) => throw new NotSupportedException();
        public AssetViewModel? GetAsset(string assetId) => null;
        public Task FetchEventHistory(AssetViewModel assetViewModel) => Task.CompletedTask;
        public Task CommitEventHistory(AssetViewModel assetModel, IEnumerable<string> events) => Task.CompletedTask;
        public IObservable<AssetViewModel> AssetCreated => throw new NotSupportedException();
    }

    private sealed class Jobs : IMediaSyncService, IMediaFileAnalyzer
    {
        public int JobsCount => 0;
        public bool RegisterJob(MediaSyncJob job, out MediaSyncJob alreadyExistingJob, string? groupId = null) { alreadyExistingJob = null!; return true; }
        public Task Start() => Task.CompletedTask;
        public Task Stop(TimeSpan timeout, CancellationToken token = default) => Task.CompletedTask;
        public event Action<MediaSyncJob>? JobRegistered { add { } remove { } }
        public event Action<MediaSyncJob>? JobCompleted { add { } remove { } }
        public string FFToolPath { get; set; } = "";
        public Task<IMediaInfo> GetMediaInfo(string filePath) => throw new NotSupportedException();
    }

    private sealed class LocalRtmp : IngestionSource
    {
        public override Device Device { get; } = new Device { Name = DeviceNameConstants.LocalRtmpStream };
        public override bool IsSupported { get; set; } = true;
    }

    [Fact]
    public async Task A_capture_started_while_an_earlier_one_is_still_held_becomes_the_running_capture()
    {
        var jobs = new Jobs();
        var service = new LiveCaptureService(jobs, new Assets(), new ConnectingDialogs(), null!, jobs);

        Task<Asset> Start(string name) => service.StartLiveCapture(name, DateTime.Now, new LocalRtmp(), new NoneAudioIngestionSource(),
            GameType.Practice, null!, null!, false, false, null!);
        await Start("First");
        var second = await Start("Second");

        Assert.NotNull(second);
        Assert.Equal(second.AssetId, Assert.Single(await service.GetRunningLiveCaptures()).AssetId);
    }
}
