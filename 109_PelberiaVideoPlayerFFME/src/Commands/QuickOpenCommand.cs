/*
 * Reopens media on a new list of timeline components without a full close, reusing the existing
 * timeline reader. It pauses, resets markers, speed and loading state, builds a new
 * InternalTimeline and works out the initial position. It then points the TimelineReader at the
 * new timeline, sets its direction and seeks to that position. Succeeded records the outcome: any
 * exception is swallowed and reported as false, and the finally block always clears IsOpening and
 * raises property changes.
 */
namespace Pelberia.VideoPlayer.FFME.Commands
{
    using Decoding.Layers;
    using Primitives;
    using Shared;
    using System;
    using System.Collections.Generic;

    internal sealed class QuickOpenCommand : MediaCommand
    {
        /// <summary>
        /// A single Uri is wrapped as a one-element component list, so Source and the timeline code
        /// always see the same shape.
        /// </summary>
        public QuickOpenCommand(MediaCommandManager manager, Uri source)
            : base(manager, MediaCommandType.QuickOpen) =>
            MultiSource = new List<VideoTimelineComponent>() { new VideoTimelineComponent{ Uri = source } };

        public QuickOpenCommand(MediaCommandManager manager, List<VideoTimelineComponent> multiSource)
            : base(manager, MediaCommandType.QuickOpen) =>
            MultiSource = multiSource;

        /// <summary>
        /// Source is the first component's Uri, so an empty MultiSource list makes this getter
        /// throw.
        /// </summary>
        public Uri Source => MultiSource[0].Uri;

        public List<VideoTimelineComponent> MultiSource { get; }

        public bool Succeeded { get; private set; }

        internal override void ExecuteInternal()
        {
            var core = Manager.MediaCore;
            // The command refuses to run after disposal or while another open or close is in
            // progress, so two opens cannot interleave; Succeeded then stays false.
            if (core.IsDisposed || core.IsClosing || core.IsOpening)
                return;

            core.IsClosing = false;
            core.IsOpening = true;

            try
            {
                // Pause the media
                new PauseCommand(Manager).ExecuteInternal();

                // Clear all previous markers
                core.ClearMarkersRestrictions();

                // setup initial properties
                if (core.InitialSpeedRatio != null)
                {
                    core.SpeedRatio = core.InitialSpeedRatio.Value;
                }
                else
                {
                    // Without an initial ratio, a zero or negative speed falls back to 1.0; an
                    // explicit InitialSpeedRatio is used exactly as given.
                    if (core.SpeedRatio <= 0) core.SpeedRatio = 1.0d;
                }

                core.LoadingDataFailed = false;
                core.LoadingValidPosition = null;
                core.SetLivePreviewActive(false);

                // suspend position change reports as
                // initial seek operations will cause it
                core.SuspendPositionUpdates = true;

                // In live-preview-only mode no timeline is built and no seek happens; the open is
                // only announced.
                if (core.IsLivePreviewOnly == false)
                {
                    // Create the Timeline object
                    core.InternalTimeline = new InternalTimeline(MultiSource, core.MultiContainer, core.IsSinglePlayer);

                    // These need tobe worked out before streams are open
                    if (core.IsSinglePlayer)
                    {
                        // before we get the container initial position
                        core.InitialPosition = core.InternalTimeline.CalculateInitialPosition(core.InitialComponentIndex, core.InitialPosition, core.InitialPositionOverride);
                    }
                    else
                    {
                        // just init position and then the overrirde take precedence
                        core.InitialPosition = core.InitialPositionOverride ?? core.InitialPosition;

                        // fall back to zero when out of range
                        if ( core.InitialPosition is TimeSpan p &&
                            (p < TimeSpan.Zero || p > core.InternalTimeline.Duration))
                        {
                            // For example, a start of -2 s, or 70 s on a 60 s timeline, becomes
                            // zero.
                            core.InitialPosition = TimeSpan.Zero;
                        }
                    }

                    // A start range on the first component or an end range on the last one marks
                    // the timeline as trimmed.
                    bool hasStartGap = core.InternalTimeline.FirstElement.RangeStart != null || core.InternalTimeline.LastElement.RangeEnd != null;

                    // The &= can only switch these settings off; an untrimmed timeline leaves the
                    // caller's choices unchanged.
                    core.AllowLivePreview &= (hasStartGap == false);
                    core.StartWithLivePreview &= (hasStartGap == false);

                    // Clear previous blocks
                    foreach (var kvp in core.Blocks)
                    {
                        kvp.Value.Clear();
                    }

                    // The reader must hold the new timeline before its direction or position is
                    // changed.
                    core.TimelineReader.UpdateTimeline(core.InternalTimeline);

                    // Move the decoder's current playback direction
                    var decoderMovementResult = core.TimelineReader.ChangePlaybackDirection(
                        core.SpeedRatio >= 0 ? PlaybackDirection.Forward : PlaybackDirection.Reverse,
                        core.InitialPosition ?? TimeSpan.Zero);

                    // A failed direction change, or one that reports no position, aborts the open;
                    // the throw lands in the catch and leaves Succeeded false.
                    if (decoderMovementResult.result != SeekResult.Ok || !decoderMovementResult.seekedPosition.HasValue)
                    {
                        core.Log(MediaLogMessageType.Error, $"{nameof(QuickOpenCommand)}: Failed to set initial playback direction.");
                        throw new MediaContainerException($"{nameof(QuickOpenCommand)}: Failed to set initial playback direction.");
                    }

                    // use seek command vice seekContainer to continue to use seek
                    // to have the first positions and the initial frame current
                    new SeekCommand(Manager, core.InitialPosition ?? TimeSpan.Zero, true).ExecuteInternal();

                    // Set property backing values
                    var playPosition = core.Blocks[MediaType.Video][core.GetCurrentPosition()].MidTime;
                    // The reported position is the middle time of the video block at the current
                    // position, which can differ from the requested initial position.
                    core.LoadingValidPosition = playPosition;
                    core.UpdatePosition(playPosition, true);
                }

                // Reached on both paths, including live-preview-only mode.
                core.SendOnMediaOpened();
                Succeeded = true;
            }
            catch (Exception)
            {
                Succeeded = false;
            }
            finally
            {
                // Cleared even after a failure, so a later open is not blocked by the guard at the
                // top.
                core.IsOpening = false;
                core.NotifyPropertyChanges();
                core.Log(MediaLogMessageType.Debug, $"{nameof(QuickOpenCommand)}: Completed");
            }
        }
    }
}
