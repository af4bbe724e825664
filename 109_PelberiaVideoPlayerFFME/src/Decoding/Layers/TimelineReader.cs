/*
 * Plays an InternalTimeline of several media containers as one stream. Each element gets a forward
 * MediaContainerReader plus a ReverseReader wrapping it, and PlaybackDirection picks which list is
 * used. ReadFrame derives the next timeline time from the last frame given out for that media type
 * and maps it to an element through FromPosition. It then returns a blank for gaps or missing
 * audio, reads through the element's reader and converts its times to the timeline clock, or
 * reports the end. Seek clears the per-type history and seeks every reader of the current
 * direction. _lock guards this shared state.
 */
using FFmpeg.AutoGen;
using Pelberia.VideoPlayer.FFME.MediaElement;
using Pelberia.VideoPlayer.FFME.Shared;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.VideoPlayer.FFME.Decoding.Layers;

internal class TimelineReader : IFrameReader
{
    #region ROFL

    private bool
        isDisposed;

    private InternalTimeline
        timeline;

    private readonly object _lock = new();

    private List<IFrameReader>
        forwardReaders = new(),
        reverseReaders = new();

    /// <summary>
    /// When no frame has been given out since the last seek, GetNextFrameTime starts from this
    /// time.
    /// </summary>
    private TimeSpan
        lastSeekTargetTime = TimeSpan.Zero; // The last seek time set by the user

    private TimeSpan
        internalPosition = TimeSpan.Zero;

    /// <summary>
    /// Per-media-type end flags, cleared by Seek; IsAtEndOfStream reports only the video flag.
    /// </summary>
    private readonly Dictionary<MediaType, bool>
        internalAtTheEnd = new()
        {
            {MediaType.Video, false},
            {MediaType.Audio, false}
        };

    /// <summary>
    /// Timeline-clock start and end of the last frame returned for each media type; both are null
    /// after a seek until the next frame.
    /// </summary>
    private readonly Dictionary<MediaType, TimeSpan?>
        lastStartTime = new()
        {
            { MediaType.Video, null },
            { MediaType.Audio, null }
        },
        lastEndTime = new()
        {
            { MediaType.Video, null },
            { MediaType.Audio, null }
        };

    #endregion

    #region Proprties

    public TimeSpan
        Position { get; private set; } = TimeSpan.Zero;

    #endregion

    #region Construct / Dispose

    /// <summary>
    /// Each reader's Id is the element's index, so readers[state.Index] reaches the reader for the
    /// element that FromPosition found.
    /// </summary>
    public TimelineReader(InternalTimeline internalTimeline)
    {
        timeline = internalTimeline;
        for (int index = 0; index < internalTimeline.Count; index++)
        {
            var internalTimelineElement = internalTimeline[index];

            var mediaContainerReader = new MediaContainerReader(internalTimelineElement.Container)
            {
                Id = (uint)index
            };
            forwardReaders.Add(mediaContainerReader);

            var reverseReader = new ReverseReader(mediaContainerReader)
            {
                Id = (uint)index
            };
            reverseReaders.Add(reverseReader);
        }
    }

    /// <summary>
    /// Any direction other than Forward uses the reverse readers.
    /// </summary>
    private List<IFrameReader> readers => this.PlaybackDirection switch
    {
        PlaybackDirection.Forward => forwardReaders,
        _ => reverseReaders,
    };

    public uint Id { get; set; }

    public TimeSpan Duration => timeline.Duration;

    /// <summary>
    /// True when any element has audio, whatever the direction.
    /// </summary>
    public bool HasAudio => forwardReaders.Any(r => r.HasAudio);

    public bool IsAtEndOfStream =>
     internalAtTheEnd[MediaType.Video];

    public PlaybackDirection PlaybackDirection { get; private set; }

    /// <summary>
    /// Monitor locks are reentrant, so taking _lock again inside Seek on the same thread does not
    /// block.
    /// </summary>
    public (SeekResult, TimeSpan?) ChangePlaybackDirection(PlaybackDirection direction, TimeSpan position)
    {
        lock (_lock)
        {
            this.PlaybackDirection = direction;
            return Seek(position);
        }
    }

    /// <summary>
    /// Only the timeline reference is replaced; the readers built in the constructor stay, one per
    /// element of the timeline given then.
    /// </summary>
    public void UpdateTimeline(InternalTimeline timeline)
    {
        lock (_lock)
        {
            this.timeline = timeline;
        }
    }

    /// <summary>
    /// Example for reverse: a last frame from 10.000 s to 10.040 s gives 10.000 - 0.040 = 9.960 s.
    /// With no frame since the seek, the seek target is used instead. A target of zero becomes -1
    /// ms, which FromPosition counts as outside only if 0 ms is outside too.
    /// </summary>
    private TimeSpan GetNextFrameTime(MediaType mediaType)
    {
        TimeSpan nextFrameTime;
        if (this.PlaybackDirection == PlaybackDirection.Forward)
        {
            // Forward playback: Set the next frame time right after the last frame's timestamp
            if (lastEndTime[mediaType] != null)
            {
                nextFrameTime = lastEndTime[mediaType].Value;
            }
            else
            {
                nextFrameTime = lastSeekTargetTime;
            }
        }
        else
        {
            // Reverse playback: Set the next frame time right before the last frame's timestamp
            if (lastStartTime[mediaType] != null && lastEndTime[mediaType] != null)
            {
                // Calculate the duration of the last frame
                TimeSpan lastFrameDuration = lastEndTime[mediaType].Value - lastStartTime[mediaType].Value;

                // Subtract the duration to get the previous frame's timestamp
                nextFrameTime = lastStartTime[mediaType].Value - lastFrameDuration;
            }
            else
            {
                nextFrameTime = lastSeekTargetTime;
                if (nextFrameTime == TimeSpan.Zero)
                {
                    nextFrameTime = nextFrameTime.Subtract(TimeSpan.FromMilliseconds(1)); // Necessary for ReverseReader to go back
                }
            }
        }
        return nextFrameTime;
    }

    public (ReadResult, ReaderFrameInfo) ReadFrame(MediaType mediaType)
    {
        lock (_lock)
        {
            TimeSpan position = GetNextFrameTime(mediaType);
            var state = FromPosition(position); // Get current state of the timeline

            // Stepping back past the start gets one more read from the first element when the
            // previous frame was still inside the timeline, instead of ending at once.
            if (this.PlaybackDirection == PlaybackDirection.Reverse && state.IsOutsideTimeline)
            {
                if (lastStartTime[mediaType] != null)
                {
                    var lastStateStartTime = FromPosition(lastStartTime[mediaType].Value);
                    if (!lastStateStartTime.IsOutsideTimeline)
                    {
                        state = FromPosition(timeline.Start); // Get the first element of the timeline
                    }
                }
            }

            // The end flag is set per media type, so audio and video can reach the end on
            // different reads.
            if (state.IsOutsideTimeline)
            {
                // Current state is outside the timeline: mark this media type as ended
                internalAtTheEnd[mediaType] = true;
                return (ReadResult.EndOfStream, null);
            }

            // Blank frames record their start and end so the next call steps past the gap: video
            // advances by the timeline's ShortestFrameTime, audio by a fixed duration.
            if (state.IsGap)
            {
                // Current state is a gap: return blank frame
                if (mediaType == MediaType.Video)
                {
                    lastStartTime[mediaType] = state.Position;
                    lastEndTime[mediaType] = state.Position + timeline.ShortestFrameTime;
                    return (ReadResult.Ok, ReaderFrameInfo.Blank(mediaType: mediaType, state.Position, state.Position + timeline.ShortestFrameTime)); // video
                }
                else
                {
                    lastStartTime[mediaType] = state.Position;
                    lastEndTime[mediaType] = state.Position.Add(TimeSpan.FromMilliseconds(23.219954648526077));
                    return (ReadResult.Ok, ReaderFrameInfo.Blank(mediaType: mediaType, state.Position, state.Position.Add(TimeSpan.FromMilliseconds(23.219954648526077)))); // audio 
                }
            }

            if (state.RealFrame)
            {
                var reader = readers[state.Index];

                // Blank audio keeps audio reads advancing alongside video over elements that have
                // no audio.
                if (!reader.HasAudio && mediaType == MediaType.Audio)
                {
                    // Fill in blank audio frames if the stream has no audio but video reader is reading
                    lastStartTime[mediaType] = state.Position;
                    lastEndTime[mediaType] = state.Position.Add(TimeSpan.FromMilliseconds(23.219954648526077));
                    return (ReadResult.Ok, ReaderFrameInfo.Blank(mediaType: mediaType, state.Position, state.Position.Add(TimeSpan.FromMilliseconds(23.219954648526077))));
                }

                var (result, info) = reader.ReadFrame(mediaType);

                // An element reader running out inside the timeline is covered with a
                // ShortestFrameTime blank, so later reads move on toward the next element. Only
                // the last element going forward, the first going back, or the end edge ends the
                // stream.
                if (result == ReadResult.EndOfStream)
                {
                    if (state.IsAtTheEndEdge || (state.Element == timeline.LastElement && this.PlaybackDirection == PlaybackDirection.Forward) || (state.Element == timeline.FirstElement && this.PlaybackDirection == PlaybackDirection.Reverse))
                    {
                        // If we're at the end/beginning of the timeline, return the EndOfStream
                        internalAtTheEnd[mediaType] = true;
                        return (ReadResult.EndOfStream, null);
                    }

                    lastStartTime[mediaType] = state.Position;
                    lastEndTime[mediaType] = state.Position + timeline.ShortestFrameTime;
                    return (ReadResult.Ok, ReaderFrameInfo.Blank(mediaType: mediaType, state.Position, state.Position + timeline.ShortestFrameTime));
                }

                // These results leave the last times unchanged, so the next call asks for the same
                // timeline position again.
                if (result == ReadResult.NeedMorePackets)
                    return (ReadResult.NeedMorePackets, null);
                if (result == ReadResult.Aborted)
                    return (ReadResult.Aborted, null);
                if (result == ReadResult.Failed)
                    return (ReadResult.Failed, null);

                if (result == ReadResult.Ok)
                {
                    // The element maps the reader's media-clock times onto the timeline clock.
                    info.StartTime = state.Element.GetTimelineClock(info.StartTime);
                    info.EndTime = state.Element.GetTimelineClock(info.EndTime);

                    // A frame shorter than 1 ms would barely move the next read time, so it is
                    // stretched to 1000 / 60 ≈ 16.67 ms; a zero-length frame at 5.000 s then ends
                    // at about 5.0167 s.
                    if ((info.EndTime - info.StartTime) < TimeSpan.FromMilliseconds(1))
                    {
                        info.EndTime = info.StartTime.Add(TimeSpan.FromMilliseconds(1000.0 / 60)); // 60 fps
                    }

                    info.Frame.AdjustTime(info.StartTime, info.EndTime);
                    lastStartTime[mediaType] = info.StartTime;
                    lastEndTime[mediaType] = info.EndTime;
                    return (ReadResult.Ok, info);
                }
            }
            // Reader results not handled above end here as Continue.
            return (ReadResult.Continue, null);
        }
    }

    public (SeekResult, TimeSpan?) Seek(TimeSpan targetPosition)
    {
        lock (_lock)
        {
        // Clearing the end flags and last times makes the next ReadFrame start from
        // targetPosition.
        internalAtTheEnd[MediaType.Video] = false;
        internalAtTheEnd[MediaType.Audio] = false;
        lastSeekTargetTime = targetPosition;
        lastStartTime[MediaType.Video] = null;
        lastStartTime[MediaType.Audio] = null;
        lastEndTime[MediaType.Video] = null;
        lastEndTime[MediaType.Audio] = null;
        var state = FromPosition(targetPosition);

        if (state.IsOutsideTimeline && state.IsAtTheEndEdge)
        {
            // Can't seek after the end of the timeline, seek to the end instead
            targetPosition = timeline.Duration;
            state = FromPosition(targetPosition);
        }

        // Seek to the timepoint
        var results = new (SeekResult, TimeSpan?)[readers.Count];
        // Both reader lists hold one reader per element, so forwardReaders.Count matches
        // readers.Count. The element under the target gets the media position FromPosition already
        // worked out. Every other reader is seeked to the target mapped through its own element's
        // clock.
        for (int index = 0; index < forwardReaders.Count; index++)
        {
            if (state.Index == index)
            {
                results[index] = readers[state.Index].Seek(state.MediaPosition.Value);
            }
            else
            {
                var mediaPosition = timeline[index].GetMediaClock(targetPosition);
                results[index] = readers[index].Seek(mediaPosition);
            }
        }

        // If we didn't fail, return Ok
        if (!results.Any(r => r.Item1 != SeekResult.Ok))
        {
            // For a real frame the reported time is where that element's reader landed, converted
            // to the timeline clock.
            if (state.RealFrame)
            {
                var clockTime = state.Element.GetTimelineClock(results[state.Index].Item2.Value);
                return (SeekResult.Ok, clockTime); // Seek was successful: report the position on the timeline clock
            }
            else
            {
                // Return target position as time if not a real frame
                return (SeekResult.Ok, state.Position);
            }
        }

        // If all readers failed in the same way, return the error
        if (results.Distinct().Count() == 1)
            return (results[0].Item1, null);

        // Reached when readers disagree; Distinct compares whole tuples, so the branch above needs
        // every reader to return the same result and the same time.
        return (SeekResult.Failed, null);
        }
    }

    /// <summary>
    /// Always throws NotSupportedException.
    /// </summary>
    public (SeekResult, TimeSpan?) SeekToIframeBefore(TimeSpan targetPosition, TimeSpan? timeCacheLimit = null)
        => throw new NotSupportedException();

    /// <summary>
    /// Only the readers of the current direction are waited on.
    /// </summary>
    public void WaitForPacketCycle()
    {
        foreach (var reader in readers)
        {
            reader.WaitForPacketCycle();
        }
    }

    public void Dispose()
    {
        // The flag is set before the lock is taken, so a second call returns at once.
        if (isDisposed) return;
        isDisposed = true;

        lock (_lock)
        {
            // Reverse readers are disposed as well as the forward readers they wrap.
            foreach (var reader in forwardReaders)
            {
                reader?.Dispose();
            }

            foreach (var reader in reverseReaders)
            {
                reader?.Dispose();
            }
        }
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Snapshot of where one timeline position falls: outside the timeline, in a gap, or inside an
    /// element with its index, container and media-clock position.
    /// </summary>
    internal struct TimelineState
    {
        public TimeSpan Position;

        public int Index { get; set; }

        public InternalTimeline.TimelineElement Element { get; set; }

        public MediaContainer Container { get; set; }

        public bool IsOutsideTimeline { get; set; }

        public bool IsAtTheEndEdge { get; set; }

        public bool IsAtTheStartEdge { get; set; }

        public bool IsAtTheEdge => IsAtTheStartEdge || IsAtTheEndEdge;

        public bool IsGap { get; set; }

        public MediaType Type { get; set; }

        public TimeSpan? MediaPosition;

        public bool RealFrame => !IsGap && !IsOutsideTimeline;

        /// <summary>
        /// Returns null when Container is null, as it is for gaps and positions outside the
        /// timeline.
        /// </summary>
        public MediaComponent GetComponent(MediaType mediaType)
        {
            return Container?.Components?[mediaType];
        }
    }

    /// <summary>
    /// A position counts as outside only if it and the position 1 ms later are both outside, so -1
    /// ms counts as inside whenever 0 ms does. A negative position that is inside is clamped to
    /// zero for the lookups, while Position keeps the unclamped value.
    /// </summary>
    private TimelineState FromPosition(TimeSpan position)
    {
        var result = new TimelineState
        {
            Position = position,
            IsOutsideTimeline = timeline.IsOutside(position, this.PlaybackDirection == PlaybackDirection.Forward) && timeline.IsOutside(position.Add(TimeSpan.FromMilliseconds(1)), this.PlaybackDirection == PlaybackDirection.Forward)
        };

        if (!result.IsOutsideTimeline && position < TimeSpan.Zero)
        {
            // Clamp position to zero if we're not outside the timeline
            position = TimeSpan.Zero;
        }
        result.IsAtTheStartEdge = timeline.IsAtStart(position);
        result.IsAtTheEndEdge = timeline.IsAtEnd(position);
        result.IsGap = timeline.IsGap(position);

        if (!result.IsGap && !result.IsOutsideTimeline)
        {
            result.Element = timeline[position];
            result.Container = result.Element.Container;
            result.Index = timeline[result.Element];
            result.Type = result.Container.Components.Main.MediaType;
            result.MediaPosition = result.Element.GetMediaClock(position);
        }
        else
        {
            // Index -1 and a null MediaPosition mark states without an element; Seek and ReadFrame
            // only read them as element data when RealFrame is true.
            result.Element = null;
            result.Container = null;
            result.Index = -1;
            result.Type = MediaType.None;
            result.MediaPosition = null;
        }

        return result;
    }

    #endregion
}
