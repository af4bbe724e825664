/*
 * Describes a playable item in one of three forms: a single URI with an optional range, a list of
 * timeline components, or a list of Angles that are themselves PlaylistItems. UpgradeFormat turns
 * the single-URI form into one component and recurses through the angles.
 * VideoTimelineComponentsToStrings flattens components into comma-joined text.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.VideoPlayer.Core
{
    /// <summary>
    /// One entry in a component list: a URI, an optional range, an optional offset and a free-form
    /// Tag.
    /// </summary>
    public class VideoTimelineComponent
    {
        public object Tag { get; set; }

        /// <summary>
        /// Path to the media file.
        /// </summary>
        public string Uri { get; set; }

        public TimeSpan? RangeStartTime { get; set; }
        public TimeSpan? RangeEndTime { get; set; }

        public TimeSpan? Offset { get; set; }
    }

    public class PlaylistItem
    {
        public List<PlaylistItem> Angles;

        public string AngleName;

        public object Tag { get; set; }

        ///<summary>
        ///Path to the media file.
        ///</summary>
        public string Uri { get; set; }

        public List<VideoTimelineComponent> VideoTimelineComponents { get; set; }

        public String AudioPreviewUri { get; set; }

        public bool? AutoPlay { get; set; }

        /// <summary>
        /// Defaults are that audio loads, quality is Medium, and both retry spans are zero.
        /// </summary>
        public bool LoadAudio { get; set; } = true;

        public VideoQuality PreferredQuality { get; set; } = VideoQuality.Medium;

        public bool AllowLivePreview;

        public bool StartWithLivePreview;

        public TimeSpan RetryOnLoadingAfter = TimeSpan.Zero;

        public TimeSpan RetryOnLoadingFor = TimeSpan.Zero;

        public TimeSpan? InitialPosition { get; set; }

        public VideoTimelineComponent InitialComponent { get; set; }

        public TimeSpan? RangeStartTime { get; set; }
        public TimeSpan? RangeEndTime { get; set; }

        public double? InitialPlaybackRate { get; set; }

        /// <summary>
        /// Without angles, this guarantees at least one component. A null list becomes empty, and
        /// an empty list gets one component copied from Uri and the range, with Offset left null.
        /// Existing components are kept unchanged. With angles, only the angles are upgraded,
        /// recursively, and this item's own list is left alone.
        /// </summary>
        public void UpgradeFormat()
        {
            if (Angles == null || Angles.Count == 0)
            { 
                if (VideoTimelineComponents == null)
                {
                    VideoTimelineComponents = new List<VideoTimelineComponent>();
                }

                if (VideoTimelineComponents.Count == 0)
                {
                    VideoTimelineComponents.Add(new VideoTimelineComponent
                    {
                        Uri = this.Uri,
                        RangeStartTime = this.RangeStartTime,
                        RangeEndTime = this.RangeEndTime
                    });
                }

                return;
            }

            Angles.ForEach(a => a.UpgradeFormat());
        }

        /// <summary>
        /// Returns comma-joined URIs, starts, ends and offsets, writing "null" for a missing
        /// component or value. For example, component a with start 00:00:05 and component b with no
        /// start give uri "a,b" and start "00:00:05,null". Without components, it falls back to the
        /// item's own fields and returns "null" for the offset.
        /// </summary>
        public (string, string, string, string) VideoTimelineComponentsToStrings() {
            if (VideoTimelineComponents != null && VideoTimelineComponents.Count > 0)
            {
                String uri = String.Join(",", VideoTimelineComponents.Select(vtc => vtc?.Uri ?? "null"));
                String start = String.Join(",", VideoTimelineComponents.Select(vtc => vtc?.RangeStartTime?.ToString() ?? "null"));
                String end = String.Join(",", VideoTimelineComponents.Select(vtc => vtc?.RangeEndTime?.ToString() ?? "null"));
                String offset = String.Join(",", VideoTimelineComponents.Select(vtc => vtc?.Offset?.ToString() ?? "null"));

                return (uri, start, end, offset);
            }
            else {
                String uri = Uri ?? "null";
                String start = RangeStartTime?.ToString() ?? "null";
                String end = RangeEndTime?.ToString() ?? "null";

                return (uri, start, end, "null");
            }
        }
    }
}
