/*
 * Starts, pauses, resumes and stops live captures and file imports that produce LanvaLix assets.
 * It also lists running and paused captures and exposes a memory-usage stream and a state-changed
 * event.
 */
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Model;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.ViewModel;
using Pelberia.Editor.Services;
using LanvaLix.Assets;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services
{
    using Asset = LanvaLix.Assets.Asset;
    /// <summary>
    /// Provides and manages live captures.
    /// </summary>
    public interface ILiveCaptureService
    {
        /// <summary>
        /// Returns the Asset created for the capture; assignedGameId, assignedGame and
        /// rtmpServerUrl may all be null.
        /// </summary>
        Task<Asset> StartLiveCapture(string assetName, DateTime recordingDate, IngestionSource source,
            IngestionSource audioSource,
            GameType gameType,
            string? assignedGameId,
            object? assignedGame,
            bool doUploadToCloud,
            bool startCapturePerformanceMode,
            Uri? rtmpServerUrl
        );

        /// <summary>
        /// The import counterpart of StartLiveCapture reads from sourceFilePath; videoOnly is a
        /// tri-state flag, while isTransmux and convertToHls are plain booleans.
        /// </summary>
        Task<Asset> StartImport(string assetName, DateTime recordingDate,
            GameType gameType,
            string? assignedGameId,
            object? assignedGame,
            bool doUploadToCloud,
            string sourceFilePath,
            bool? videoOnly,
            bool isTransmux,
            bool convertToHls
        );

        Task StopLiveCapture(string assetId);

        Task<IEnumerable<LiveCaptureTask>> GetRunningLiveCaptures();

        /// <summary>
        /// Takes both the view model and its Asset, together with the import options StartImport
        /// also uses.
        /// </summary>
        Task ContinueLateImportOrStartConvert(AssetViewModel assetViewModel, Asset asset,
            string sourceFilePath,
            bool? videoOnly,
            bool isTransmux);

        Task PauseLiveCapture(string assetId);
        Task ResumeLiveCapture(string assetId);
        Task<IEnumerable<LiveCaptureTask>> GetPausedLiveCaptures();
        IObservable<ulong> MemoryUsage { get; }

        event Action? LiveCaptureStateChanged;
    }
}
