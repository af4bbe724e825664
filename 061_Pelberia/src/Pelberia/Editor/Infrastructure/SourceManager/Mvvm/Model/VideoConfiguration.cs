namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Model;

/// <summary>
/// The source manager's settings: asset upload addresses, the video SDK log level and the RTMP
/// listener address (null when not set).
/// </summary>
public class VideoConfiguration
{
    public string AssetUploadUrl { get; set; }

    public string AssetUploadUrlNew { get; set; }

    public string? VideoSdkLogLevel { get; set; }

    public Uri? RtmpListenerUrl { get; set; }
}
