/*
 * Video timeline marker with pause, active and direction settings. Direction defaults to Both, and
 * IsAutoPauseMarker is recomputed from the inherited Type on every read.
 */
using Pelberia.Client.Controls.TextOverlay.ViewModels.Extensions;
using Pelberia.Data;

namespace Pelberia.Editor.Model.Playback;

public class VideoTimelineMarker : TimelineMarker
{
    public bool PauseWhenHit { get; set; }

    public bool IsActive { get; set; }
    public VideoTimelineMarkerDirection Direction { get; set; } = VideoTimelineMarkerDirection.Both;

    public bool IsAutoPauseMarker => AutoPauseMarkerPrefixExtensions.IsAutoPauseMarker(Type);
}
