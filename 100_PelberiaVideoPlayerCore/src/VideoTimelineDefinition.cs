/*
 * Models a multi-track media timeline. A definition holds tracks, a track holds elements (each a
 * URI with segments), and each segment maps a media range onto a timeline range. Position lookups
 * interpolate linearly within one segment in either direction, and the duration helpers take spans
 * or sums over segments. Value equality, with matching hash codes, walks the whole tree in order.
 * MediaTimelinePosition and MediaTimelineTrackPosition carry the lookup results.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.VideoPlayer.Core
{
    public class MediaTimelineDefinition
    {
        public List<MediaTimelineTrack> Tracks { get; set; }

        /// <summary>
        /// Equal only to another object of exactly this type whose tracks match pairwise in the
        /// same order, so reordered tracks compare unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (obj.GetType() != typeof(MediaTimelineDefinition))
            {
                return false;
            }

            MediaTimelineDefinition other = (MediaTimelineDefinition)obj;


            if (Tracks.Count != other.Tracks.Count)
            {
                return false;
            }

            for (int i = 0; i < Tracks.Count; i++)
            {
                if (!Tracks[i].Equals(other.Tracks[i]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Combines track hashes in list order and counts a null track as 0, so definitions that
        /// Equals accepts get the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 17;
            if (Tracks != null)
            {
                foreach (var o in Tracks)
                {
                    hash = hash * 31 + (o != null ? o.GetHashCode() : 0);
                }
            }
            return hash;
        }

        /// <summary>
        /// The span from the earliest segment start to the latest segment end over all tracks, with
        /// gaps included. A segment at 0–10s on one track and one at 5–30s on another give 30s,
        /// while a single segment at 5–30s gives 25s.
        /// </summary>
        public TimeSpan GetDuration()
        {
            var min = TimeSpan.MaxValue;
            var max = TimeSpan.MinValue;

            foreach (var track in Tracks)
            {
                foreach (var element in track.Elements)
                {
                    foreach (var segment in element.Segments)
                    {
                        if (segment.TimelineStartPosition < min) { min = segment.TimelineStartPosition; }
                        if (segment.TimelineEndPosition > max) { max = segment.TimelineEndPosition; } 
                    }
                }
            }

            return max - min;
        }
    }

    public class MediaTimelineTrack
    {
        public string TrackId { get; set; }

        public List<MediaTimelineTrackElement> Elements { get; set; }

        /// <summary>
        /// Checking ReferenceEquals first makes two nulls equal. The casts to object stop the null
        /// test from calling this operator again and recursing.
        /// </summary>
        public static bool operator ==(MediaTimelineTrack a, MediaTimelineTrack b)
        {
            if (Object.ReferenceEquals(a, b))
            {
                return true;
            }

            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }

            return a.Equals(b);
        }

        public static bool operator !=(MediaTimelineTrack a, MediaTimelineTrack b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Matches on TrackId first, then on elements pairwise in order through
        /// MediaTimelineTrackElement.Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (obj.GetType() != typeof(MediaTimelineTrack))
            {
                return false;
            }

            var other = (MediaTimelineTrack)obj;
            if (TrackId != other.TrackId)
            {
                return false;
            }

            if (Elements.Count != other.Elements.Count)
            {
                return false;
            }

            for (int i = 0; i < Elements.Count; i++)
            {
                if (!Elements[i].Equals(other.Elements[i]))
                {
                    return false;
                }
            }

            return true;
        }

        public override int GetHashCode()
        {
            int hash = 17;
            hash = hash * 23 + (TrackId != null ? TrackId.GetHashCode() : 0);
            if (Elements != null)
            {
                foreach (var o in Elements)
                {
                    hash = hash * 23 + (o != null ? o.GetHashCode() : 0);
                }
            }
            return hash;
        }


        /// <summary>
        /// Scans elements in list order, and each element's segments in order, and answers from the
        /// first segment whose timeline range holds the position. For example, with a segment on
        /// timeline 10s–20s and media 0s–5s, asking for 14s gives a fraction of 4s over 10s, which
        /// is 0.4. Multiplied by 5s that is 2s, so MediaPosition is 2s and PlaybackRate is
        /// 5000/10000, which is 0.5.
        /// </summary>
        public MediaTimelineTrackPosition GetTrackPositionForTimelinePosition(TimeSpan timelinePosition)
        {
            foreach (var element in Elements)
            {
                var elementDuration = TimeSpan.Zero;
                foreach (var segment in element.Segments)
                {
                    // The range is half-open: a position equal to a segment's TimelineEndPosition
                    // matches only a segment that starts there, so the timeline's final end
                    // returns null.
                    if (timelinePosition >= segment.TimelineStartPosition && timelinePosition < segment.TimelineEndPosition)
                    {
                        // The elapsed fraction is computed in double so that dividing ticks by
                        // ticks does not truncate to zero. It is then scaled to the media range
                        // and offset by MediaStartPosition.
                        TimeSpan mediaPosition = new TimeSpan((long)((timelinePosition - segment.TimelineStartPosition).Ticks / (double)(segment.TimelineEndPosition - segment.TimelineStartPosition).Ticks * (segment.MediaEndPosition - segment.MediaStartPosition).Ticks) + segment.MediaStartPosition.Ticks);
                        // This is relative to the element's smallest MediaStartPosition across all
                        // its segments, not to this segment's start. With segments at media
                        // 30s–40s and 60s–70s, media 65s gives 35s.
                        TimeSpan elementPosition = mediaPosition - element.GetMediaStart();
                        // Media time per unit of timeline time; a value above 1 means the media
                        // runs faster than the timeline.
                        double playbackRate = (segment.MediaEndPosition - segment.MediaStartPosition).TotalMilliseconds / (segment.TimelineEndPosition - segment.TimelineStartPosition).TotalMilliseconds; ;
                        return new MediaTimelineTrackPosition
                        {
                            Track = this,
                            Element = element,
                            MediaPosition = mediaPosition,
                            ElementPosition = elementPosition,
                            TimelinePosition = timelinePosition,
                            PlaybackRate = playbackRate
                        };
                    }

                    elementDuration += segment.MediaEndPosition - segment.MediaStartPosition;
                }
            }

            // No segment in any element covers the position.
            return null;
        }
    }

    /// <summary>
    /// One media source on a track: an id, a URI, and the segments that place parts of it on the
    /// timeline.
    /// </summary>
    public class MediaTimelineTrackElement
    {
        public string ElementId { get; set; }
        public string Uri { get; set; }

        public List<MediaTimelineTrackElementSegment> Segments { get; set; }

        /// <summary>
        /// The same null-safe operator pattern as on MediaTimelineTrack.
        /// </summary>
        public static bool operator ==(MediaTimelineTrackElement a, MediaTimelineTrackElement b)
        {
            if (Object.ReferenceEquals(a, b))
            {
                return true;
            }

            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }

            return a.Equals(b);
        }

        public static bool operator !=(MediaTimelineTrackElement a, MediaTimelineTrackElement b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Matches on ElementId and Uri using ordinal string equality, then on segments pairwise in
        /// order.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (obj.GetType() != typeof(MediaTimelineTrackElement))
            {
                return false;
            }

            var other = (MediaTimelineTrackElement)obj;
            if (ElementId != other.ElementId) { return false; }
            if (Uri != other.Uri) { return false; }

            if (Segments.Count != other.Segments.Count)
            {
                return false;
            }

            for (int i = 0; i < Segments.Count; i++)
            {
                if (!Segments[i].Equals(other.Segments[i]))
                {
                    return false;
                }
            }

            return true;
        }

        public override int GetHashCode()
        {
            int hash = 17;
            hash = hash * 23 + (ElementId != null ? ElementId.GetHashCode() : 0);
            hash = hash * 23 + (Uri != null ? Uri.GetHashCode() : 0);
            if (Segments != null)
            {
                foreach (var o in Segments)
                {
                    hash = hash * 23 + (o != null ? o.GetHashCode() : 0);
                }
            }
            return hash;
        }

        /// <summary>
        /// The outer timeline span from the earliest start to the latest end, with gaps between
        /// segments included.
        /// </summary>
        public TimeSpan GetTimelineDuration()
        {
            var min = TimeSpan.MaxValue;
            var max = TimeSpan.MinValue;

            foreach (var segment in Segments)
            {
                if (segment.TimelineStartPosition < min) { min = segment.TimelineStartPosition; }
                if (segment.TimelineEndPosition > max) { max = segment.TimelineEndPosition; }
            }

            return max - min;
        }

        /// <summary>
        /// The outer media span from the smallest start to the largest end; compare
        /// GetElementDuration, which sums each segment's own length.
        /// </summary>
        public TimeSpan GetMediaDuration()
        {
            var min = TimeSpan.MaxValue;
            var max = TimeSpan.MinValue;

            foreach (var segment in Segments)
            {
                if (segment.MediaStartPosition < min) { min = segment.MediaStartPosition; }
                if (segment.MediaEndPosition > max) { max = segment.MediaEndPosition; }
            }

            return max - min;
        }

        /// <summary>
        /// Sums each segment's media length, so gaps and overlaps are not merged. Media segments
        /// 0–5s and 10–12s give 7s here but 12s from GetMediaDuration, and two copies of 0–5s give
        /// 10s.
        /// </summary>
        public TimeSpan GetElementDuration()
        {
            TimeSpan dur = TimeSpan.Zero;
            foreach (var segment in Segments)
            {
                dur += segment.MediaEndPosition - segment.MediaStartPosition;
            }

            return dur;
        }

        /// <summary>
        /// Returns the earliest TimelineStartPosition; with no segments, the TimeSpan.MaxValue seed
        /// is returned.
        /// </summary>
        public TimeSpan GetTimelineStart()
        {
            TimeSpan start = TimeSpan.MaxValue;
            foreach (var segment in Segments)
            {
                if (segment.TimelineStartPosition < start)
                {
                    start = segment.TimelineStartPosition;
                }
            }

            return start;
        }

        /// <summary>
        /// Returns the latest TimelineEndPosition, or TimeSpan.MinValue when there are no segments.
        /// </summary>
        public TimeSpan GetTimelineEnd()
        {
            TimeSpan end = TimeSpan.MinValue;
            foreach (var segment in Segments)
            {
                if (segment.TimelineEndPosition > end)
                {
                    end = segment.TimelineEndPosition;
                }
            }

            return end;
        }

        /// <summary>
        /// Returns the smallest MediaStartPosition, which GetTrackPositionForTimelinePosition
        /// subtracts to get ElementPosition; with no segments it returns TimeSpan.MaxValue.
        /// </summary>
        public TimeSpan GetMediaStart()
        {
            TimeSpan start = TimeSpan.MaxValue;
            foreach (var segment in Segments)
            {
                if (segment.MediaStartPosition < start)
                {
                    start = segment.MediaStartPosition;
                }
            }

            return start;
        }

        public TimeSpan GetMediaEnd()
        {
            TimeSpan end = TimeSpan.MinValue;
            foreach (var segment in Segments)
            {
                if (segment.MediaEndPosition > end)
                {
                    end = segment.MediaEndPosition;
                }
            }

            return end;
        }

        /// <summary>
        /// The inverse of the track lookup, for one element: it finds the first segment whose media
        /// range holds the position and interpolates into that segment's timeline range. For
        /// example, with media 0s–5s on timeline 10s–20s, media 2s gives 10s plus 2/5 of 10s, which
        /// is 14s.
        /// </summary>
        public TimeSpan? GetTimelinePositionFromMediaPosition(TimeSpan mediaPosition)
        {
            for (int i = 0; i < Segments.Count; i++)
            {
                var segment = Segments[i];
                // Ranges are half-open except for the last segment in the list, whose end is
                // included so the final media instant still maps. In the example above, media 5s
                // gives timeline 20s.
                if (mediaPosition >= segment.MediaStartPosition &&
                    (mediaPosition < segment.MediaEndPosition || (mediaPosition == segment.MediaEndPosition && i == Segments.Count - 1)))
                {
                    return new TimeSpan((long)((mediaPosition - segment.MediaStartPosition).Ticks / (double)(segment.MediaEndPosition - segment.MediaStartPosition).Ticks * (segment.TimelineEndPosition - segment.TimelineStartPosition).Ticks) + segment.TimelineStartPosition.Ticks);
                }
            }

            // The position lies outside every segment's media range.
            return null;
        }
    }

    /// <summary>
    /// Maps the media range from MediaStartPosition to MediaEndPosition onto the timeline range
    /// from TimelineStartPosition to TimelineEndPosition. When the two lengths differ, the media
    /// plays at a rate other than 1.
    /// </summary>
    public class MediaTimelineTrackElementSegment
    {
        public TimeSpan MediaStartPosition { get; set; }
        public TimeSpan MediaEndPosition { get; set; }
        public TimeSpan TimelineStartPosition { get; set; }
        public TimeSpan TimelineEndPosition { get; set; }

        /// <summary>
        /// This class has no == overload, so other != null is a plain reference check. All four
        /// positions must match exactly.
        /// </summary>
        public bool Equals(MediaTimelineTrackElementSegment other)
        {
            return
                other != null &&
                MediaStartPosition == other.MediaStartPosition &&
                MediaEndPosition == other.MediaEndPosition &&
                TimelineStartPosition == other.TimelineStartPosition &&
                TimelineEndPosition == other.TimelineEndPosition;
        }

        /// <summary>
        /// An object that is not a segment becomes null and compares unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as MediaTimelineTrackElementSegment);
        }

        /// <summary>
        /// Combines the four positions in the same order that Equals compares them.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 17;
            hash = hash * 31 + MediaStartPosition.GetHashCode();
            hash = hash * 31 + MediaEndPosition.GetHashCode();
            hash = hash * 31 + TimelineStartPosition.GetHashCode();
            hash = hash * 31 + TimelineEndPosition.GetHashCode();
            return hash;
        }
    }

    /// <summary>
    /// Track positions keyed by string; the dictionary starts empty rather than null.
    /// </summary>
    public class MediaTimelinePosition
    {
        public Dictionary<string, MediaTimelineTrackPosition> TrackPositions { get; set; } = new Dictionary<string, MediaTimelineTrackPosition>();
        public TimeSpan TimelinePosition { get; set; }
        public bool InSync { get; set; }
    }

    /// <summary>
    /// One lookup result: the matched track and element, the same instant expressed as timeline,
    /// media and element-relative time, and the segment's playback rate.
    /// </summary>
    public class MediaTimelineTrackPosition
    {
        public TimeSpan TimelinePosition { get; set; }
        public TimeSpan ElementPosition { get; set; }
        public TimeSpan MediaPosition { get; set; }
        public MediaTimelineTrack Track { get; set; }
        public MediaTimelineTrackElement Element { get; set; }
        public double PlaybackRate { get; set; }
    }
}
