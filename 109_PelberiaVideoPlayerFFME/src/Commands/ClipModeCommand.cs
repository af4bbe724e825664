/*
 * Switches the timeline between clip-relative and full-range time and then re-seeks to the
 * converted position. The current or external position is shifted by the clip start and clamped
 * into the timeline. Unless a shortcut applies, every block buffer is cleared before a forced
 * seek.
 */
namespace Pelberia.VideoPlayer.FFME.Commands
{
    using Shared;
    using System;

    internal sealed class ClipModeCommand : MediaCommand
    {
        public ClipModeCommand(MediaCommandManager manager, bool clipMode)
            : base(manager, MediaCommandType.ClipMode) =>
            ClipMode = clipMode;

        public bool ClipMode { get; set; }

        public TimeSpan? ExternalTargetTime { get; set; }

        internal override void ExecuteInternal()
        {
            var core = Manager.MediaCore;
            // With no media open there is nothing to convert, so the command does nothing.
            if (core.IsOpen == false) return;

            // The position is only converted when SetClip reports a change; otherwise nothing else
            // runs.
            if (core.InternalTimeline.SetClip(ClipMode))
            {
                var timePosition = ExternalTargetTime ?? core.Clock.Position;
                // Entering clip mode turns absolute time into clip time: with a clip start of 10
                // s, 25 s becomes 15 s; leaving clip mode reverses it, so 15 s becomes 25 s.
                if (ClipMode)
                    timePosition = timePosition.Subtract(core.InternalTimeline.ClipStartTime);
                else
                    timePosition = timePosition.Add(core.InternalTimeline.ClipStartTime);

                if (timePosition < TimeSpan.Zero)
                    timePosition = TimeSpan.Zero;

                // A position past the end is pulled 1 ms inside Duration rather than placed on it.
                if (timePosition > core.InternalTimeline.Duration)
                    timePosition = core.InternalTimeline.Duration.Subtract(TimeSpan.FromMilliseconds(1));

                if (ExternalTargetTime == null)
                {
                    // With a zero clip start the conversion changed nothing, so the position is
                    // only re-reported instead of clearing buffers and seeking.
                    if (ClipMode == false && core.InternalTimeline.ClipStartTime == TimeSpan.Zero)
                    {
                        core.UpdatePosition(core.Position, true);
                        core.NotifyPropertyChanges();
                        return;
                    }

                    // The same shortcut applies when entering clip mode, but only while the
                    // current position still lies before Duration.
                    if (ClipMode && core.InternalTimeline.ClipStartTime == TimeSpan.Zero &&
                        core.Position < core.InternalTimeline.Duration)
                    {
                        core.UpdatePosition(core.Position, true);
                        core.NotifyPropertyChanges();
                        return;
                    }
                }

                // Buffered blocks hold frames timed for the old mode, so they are emptied before
                // the seek refills them.
                foreach (var kvp in core.Blocks)
                {
                    kvp.Value.Clear();
                }

                new SeekCommand(Manager, timePosition, true).ExecuteInternal();
            }
        }
    }
}
