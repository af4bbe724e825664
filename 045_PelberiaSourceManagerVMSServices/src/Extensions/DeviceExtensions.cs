using Pelberia.Vid.Sdk.Model.Encode;

namespace Pelberia.SourceManager.VMS.Services.Extensions;

public static class DeviceExtensions
{
    /// <summary>
    /// Gets whether this device identifies a local RTMP stream.
    /// </summary>
    public static bool IsLocalRtmpStream(this Device source) {
        // Ordinal, case-sensitive comparison, so the name must match exactly.
        return source.Name == DeviceNameConstants.LocalRtmpStream;
    }

    /// <summary>
    /// Gets whether this device identifies a remote RTMP stream.
    /// </summary>
    public static bool IsRemoteRtmpStream(this Device source) {
        return source.Name == DeviceNameConstants.RemoteRtmpStream;
    }

    /// <summary>
    /// Gets whether this device identifies a remote RTSP stream.
    /// </summary>
    public static bool IsRemoteRtspStream(this Device source) {
        return source.Name == DeviceNameConstants.RemoteRtspStream;
    }

    /// <summary>
    /// Gets whether this device identifies any of the network-stream ingest
    /// modes (local RTMP, remote RTMP, or remote RTSP) — i.e. anything other
    /// than a regular capture device.
    /// </summary>
    public static bool IsNetworkStream(this Device source) {
        // Used by the preview states to decide whether to skip starting a monitor.
        return source.IsLocalRtmpStream() || source.IsRemoteRtmpStream() || source.IsRemoteRtspStream();
    }
}
