using System;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Playback;
using Pelberia.Editor.ViewModel.Panels;

namespace Pelberia.Editor.ViewModel.Extensions
{
    public static class CondensePlaybackExtensions
    {
        /// <summary>
        /// Sets the start trimming to the condense start, if condense playback for this edit was active when the play list applied condense
        /// and the condense start is later.
        /// Returns the clip.
        /// </summary>
        public static CustomerClipRowBaseViewModel ApplyStartLateAsPermanentTrim(
            this CustomerClipRowBaseViewModel clip,
            string editId,
            ICondensePlaybackHandlerNoContent condensePlayback)
        {
            if (!condensePlayback.HasCondensePlayback(editId)) return clip;    

            TimeSpan startPosition;
            var storedCondense = condensePlayback.GetCondensePlayback(editId);
            
            // Only reached when HasCondensePlayback returned true, which the null-forgiving Value
            // relies on.
            var startTrim = TimeSpan.FromMilliseconds(storedCondense!.Value);
            // Converts the stored condense start into a playback position within this clip's
            // content.
            clip.Content.GetCondensePlaybackPositions(startTrim, out startPosition);

            var condenseTrimming = startPosition.TotalMilliseconds;
            // Trims only when the condense start is later than the current start, so an earlier
            // condense position never widens the clip.
            if (condenseTrimming > clip.StartTime)
            {
                // The new range keeps the clip's duration and replaces only the start, e.g. start
                // 12000 ms when the condense position is 12 s.
                clip.SetTrimming(new PlayRangeTrimming(PlayRangeTrimming.RangeType.InnerTrim)
                {
                    Start = (ulong)startPosition.TotalMilliseconds
                }, clip.Duration);
            }
            return clip;
        }
    }
}
