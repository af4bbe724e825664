/*
 * Starts one of three kinds of local capture through VidSdkEncoder: an RTMP listener, an RTMP
 * client that pulls from a remote server, or a video and audio device capture. Each one wraps the
 * returned process monitor in a LocalCaptureHyperSession tied to the caller's cancellation token.
 * All three write under the permanent storage root and use the capture encoding variant. They all
 * enable the vmp4 index, leave throttling unset and share the same maximum encode time. The caller
 * then calls StartProcess on the session, which starts the monitor's process.
 */
using Pelberia.Asset.EncodeClient;
using Pelberia.Client.Media.Core.Lookup;
using Pelberia.Vid.Sdk.Model.Encode;

namespace Pelberia.SourceManager.VMS.Services;

public class LocalCapture : ILocalCapture
{
    #region Private Fields
    /// <summary>
    /// Passed as maxEncodeTime to every start, so one capture is limited to 48 hours of encoding.
    /// </summary>
    private static readonly TimeSpan MaxCaptureTimeout = TimeSpan.FromHours(48);

    private readonly ILocalStoragePathBuilderFactory _localStoragePathBuilderFactory;
    private readonly Uri? _rtmpListenerUrl;
    private readonly string _encoderSdkLogLevel;
    #endregion

    public LocalCapture(
        ILocalStoragePathBuilderFactory localStoragePathBuilderFactory,
        Uri? rtmpListenerUrl, //Listen url for RTMP server (when not provided listens on all interfaces)
        string encoderSdkLogLevel)
    {
        _localStoragePathBuilderFactory = localStoragePathBuilderFactory;
        _rtmpListenerUrl = rtmpListenerUrl;
        _encoderSdkLogLevel = encoderSdkLogLevel;
    }

    public LocalCaptureHyperSessionBase StartRtmpServer(string assetId, string assetTitle, bool startPreview, CancellationToken ct)
    {
        // Create(true) chooses the permanent captures store rather than the video cache, so the
        // recording goes under the captures root.
        var cacheStoreRootPath = _localStoragePathBuilderFactory.Create(true).GetRootPath();
        // With no configured URL the endpoints come from NetworkingHelper; with one, the server is
        // given only that single URI.
        var encodingStreamUris = _rtmpListenerUrl == null ? NetworkingHelper.GetLocalRtmpEndpoints() : [_rtmpListenerUrl];
        
        var monitor = VidSdkEncoder.StartRTMPServer(
            assetId,
            cacheStoreRootPath,
            encodingStreamUris,
            _encoderSdkLogLevel,
            assetTitle,
            throtMachine: null,
            throtProcess: null,
            startPreview: startPreview,
            variant: EncodingConstants.CaptureEncodingVariant,
            vmp4IndexCreate: true,
            maxEncodeTime: MaxCaptureTimeout);

        // The token goes to the session, where cancelling it only cancels the session's Task;
        // stopping the encoder process is left to Disconnect.
        return new LocalCaptureHyperSession(monitor, ct);
    }

    public LocalCaptureHyperSessionBase StartRtmpClient(Uri rtmpServerUrl, string assetId, string assetTitle,
        bool startPreview, CancellationToken ct)
    {
        var cacheStoreRootPath = _localStoragePathBuilderFactory.Create(true).GetRootPath();
        // Matches the server case except that the encoder connects out to rtmpServerUrl instead of
        // listening on local endpoints.
        var monitor = VidSdkEncoder.StartRTMPClient(
            assetId,
            cacheStoreRootPath,
            rtmpServerUrl,
            _encoderSdkLogLevel,
            assetTitle,
            throtMachine: null,
            throtProcess: null,
            startPreview: startPreview,
            variant: EncodingConstants.CaptureEncodingVariant,
            vmp4IndexCreate: true,
            maxEncodeTime: MaxCaptureTimeout
        );

        return new LocalCaptureHyperSession(monitor, ct);
    }

    public LocalCaptureHyperSessionBase StartLfv(Device captureDevice, Device audioCaptureDevice, string assetId,
        string assetTitle, bool startPreview, CancellationToken ct)
    {
        var cacheStoreRootPath = _localStoragePathBuilderFactory.Create(true).GetRootPath();

        // The capture devices are used directly; the ingestion provider passes them with
        // null-forgiving operators, so they must be set for this capture type.
        var monitor = VidSdkEncoder.StartLFVServer(
            captureDevice,
            audioCaptureDevice,
            assetId,
            cacheStoreRootPath,
            _encoderSdkLogLevel,
            assetTitle,
            throtMachine: null,
            throtProcess: null,
            startPreview: startPreview,
            variant: EncodingConstants.CaptureEncodingVariant,
            vmp4IndexCreate: true,
            maxEncodeTime: MaxCaptureTimeout);

        return new LocalCaptureHyperSession(monitor, ct);
    }
}
