/*
 * Declares the contract for an encoder service that callers configure through Options, query for
 * devices, verification, metrics and version, and drive through async commands for ordinary or DVR
 * encoding, while events report its start, progress, traces, errors, previews and files.
 */
using Pelberia.Vid.Sdk.Model.Common;
using Pelberia.Vid.Sdk.Model.Encode;
using System.Threading.Tasks;

namespace Pelberia.Vid.Sdk.Service.Encode
{
    public interface IEncoder
    {
        Options Options { get; set; }
        Task<DeviceList> Devices();
        Task<Result> Verify();
        Task<Metrics> Metrics();
        Task<string> Version();
        Task<Result> Start();
        /// <summary>
        /// Pause and Resume return a bare Task, so unlike the other commands they hand back no
        /// Result to inspect.
        /// </summary>
        Task Pause();
        Task Resume();
        Task<Result> StartDVR(string title, string fallbackInputUrl, int packetReorderQueueSize);
        Task<Result> CheckDVR(int numFramesToCheck);
        Task<Result> Stop();
        Task<Result> Kill();

        event EventCompletedHandler Completed;
        event EventStartedHandler Started;
        event EventProgressedHandler Progressed;
        event EventTracedHandler Traced;
        event EventErroredHandler Errored;
        event EventPreviewCreatedHandler PreviewCreated;
        event EventFileCreatedHandler FileCreated;
        event EventFileModifiedHandler FileModified;
    }
}
