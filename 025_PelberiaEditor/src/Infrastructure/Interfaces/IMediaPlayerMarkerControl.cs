/*
 * Sets timeline markers, clears them by a string id and enumerates them, with an event that
 * carries the hit marker.
 */
using Pelberia.Editor.Model.Playback;
using VideoTimelineMarker = Pelberia.Editor.Model.Playback.VideoTimelineMarker;


namespace Pelberia.Editor.Infrastructure.Interfaces
{
    public interface IMediaPlayerMarkerControl
    {
        event Action<VideoTimelineMarker> MarkerHit;

        void SetMarker(VideoTimelineMarker marker);
        /// <summary>
        /// Clearing takes only the id string, not a marker object.
        /// </summary>
        void ClearMarker(string id);
        IEnumerable<VideoTimelineMarker> GetMarkers();
    }
}
