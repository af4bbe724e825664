/*
 * Plain mutable property bag for the choices of a live capture dialog. These include the video and
 * audio sources, the remote RTMP and RTSP server addresses, the capture action and the panel
 * placement. It holds no logic, so unset strings stay null and unset flags stay false.
 */
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Model;
using Pelberia.Editor.Model.Events;

namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.LiveCapture.DialogValues;

public class CreateLiveCaptureDialogValues
{
    public GameType GameType { get; set; }
    public bool DoUploadToCloud { get; set; }
    public bool IsCreateEditEnabled { get; set; }
    public string Source { get; set; }
    public string AudioSource { get; set; }
    public bool IsLivePreviewEnabled { get; set; }
    public bool CapturePerformanceEnabled { get; set; }
    public string RemoteRtmpServerUrl { get; set; }
    public string RemoteRtspServerUrl { get; set; }
    public CaptureAction CaptureAction { get; set; }
    public PanelPlacement PanelPlacement { get; set; }
}
