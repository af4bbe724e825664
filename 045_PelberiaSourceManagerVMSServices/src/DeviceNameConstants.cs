/*
 * Reserved device names that DeviceExtensions compares against a device's Name to flag
 * network-stream sources.
 */
namespace Pelberia.SourceManager.VMS.Services;

public static class DeviceNameConstants
{
    public const string LocalRtmpStream = "__local-RTMP-stream__";
    public const string RemoteRtmpStream = "__remote-RTMP-stream__";
    public const string RemoteRtspStream = "__remote-RTSP-stream__";
}
