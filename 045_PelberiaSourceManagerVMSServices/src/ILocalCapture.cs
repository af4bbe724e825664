/*
 * Contract for starting a capture session for an asset as an RTMP server, as a client of a given
 * RTMP server URL, or from a video and audio device pair. Each call takes a preview flag and a
 * cancellation token.
 */
using System;
using System.Threading;
using Pelberia.Vid.Sdk.Model.Encode;

namespace Pelberia.SourceManager.VMS.Services;

public interface ILocalCapture
{
    LocalCaptureHyperSessionBase StartRtmpServer(
        string assetId,
        string assetTitle,
        bool startPreview,
        CancellationToken ct);

    LocalCaptureHyperSessionBase StartRtmpClient(
        Uri rtmpServerUrl,
        string assetId,
        string assetTitle,
        bool startPreview,
        CancellationToken ct);

    LocalCaptureHyperSessionBase StartLfv(
        Device captureDevice, 
        Device audioCaptureDevice,
        string assetId,
        string assetTitle,
        bool startPreview,
        CancellationToken ct);
}
