using System.Reactive.Concurrency;
using Pelberia.Client;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Model;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.LiveCapture;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.ViewModel;
using Pelberia.Editor.Services;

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
}
