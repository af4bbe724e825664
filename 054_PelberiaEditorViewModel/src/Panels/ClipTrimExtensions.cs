/*
 * Moves one edge of a clip row's inner trim (SetTrimInOrOut) or capture cut (SetCutTrim) from a
 * PlayRangeTrimming. Local functions derive each effective edge, falling back to the next outer
 * boundary when a value is null. They re-read the clip on every call, so each assignment changes
 * what later checks see. After an edge moves, the method adjusts the opposite or the same edge to
 * keep a minimum gap.
 */
using System;
using System.Linq;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Playback;

namespace Pelberia.Editor.ViewModel.Panels;

internal static class ClipTrimExtensions
{
    /// <summary>
    /// Applies an inner trimming to the clip's trim points, keeping at least TrimMinimumDuration
    /// between them; a null cutDuration is accepted without changes.
    /// </summary>
    public static bool SetTrimInOrOut(
        this CustomerClipRowBaseViewModel clip,
        TrimmingBase trimming,
        double? cutDuration)
    {
        if (trimming is not PlayRangeTrimming t || t.Type != PlayRangeTrimming.RangeType.InnerTrim)
            return false;

        if (cutDuration == null)
            return true;

        ulong ComputedCutIn()
        {
            return clip.StartTime.GetValueOrDefault();
        }

        ulong ComputedCutOut()
        {
            // With no EndTime, the cut-out is the cut-in plus the truncated cutDuration: StartTime
            // 2000 and cutDuration 6000.7 give 8000.
            return clip.EndTime ?? ComputedCutIn() + (ulong)cutDuration;
        }

        ulong ComputedTrimInStart()
        {
            return clip.TrimInTime ?? ComputedCutIn();
        }

        ulong ComputedTrimOutEnd()
        {
            return clip.TrimOutTime ?? ComputedCutOut();
        }

        // Rewrites a start of 0 to 1 on the caller's trimming object; a trim-in of 1 is later
        // treated as no trim-in.
        if (t.Start == 0)
        {
            t.Start = 1;
        }

        // When both edges are given, they are assigned as they are, without the minimum-gap check.
        if (t is { Start: not null, End: not null })
        {
            clip.TrimInTime = t.Start.Value;
            clip.TrimOutTime = t.End.Value;
            return true;
        }

        if (t is { Start: null, End: null })
        {
            clip.TrimInTime = null;
            clip.TrimOutTime = null;
            return true;
        }

        ulong MinimumCutLength = global::Pelberia.Editor.Model.Constants.Playback.TrimMinimumDuration;

        if (t.Start is not null)
        {
            // A start matching 0, 1 or the cut-in under NearEquals with 5 removes the trim-in
            // instead of storing it.
            if (new[] { 0ul, 1ul, ComputedCutIn() }.Any(v => t.Start.Value.NearEquals(v, 5)))
            {
                clip.TrimInTime = null;
                return true;
            }

            clip.TrimInTime = t.Start.Value;

            // A trim-in past the effective trim-out drops the trim-out, so it falls back to the
            // cut-out.
            if (ComputedTrimInStart() > ComputedTrimOutEnd())
            {
                clip.TrimOutTime = null;
            }

            if (ComputedTrimOutEnd() < ComputedTrimInStart() + MinimumCutLength)
            {
                // Pulls the trim-in back to keep the gap, but not before the cut-in. With cut-in
                // 1000, trim-out 3000 and a minimum of 500, a start of 2800 becomes 2500.
                clip.TrimInTime = (ulong)Math.Max((long)(ComputedTrimOutEnd() - MinimumCutLength), (long)ComputedCutIn());
            }

            return true;
        }

        if (t.End is not null)
        {
            // An end matching 0 or the cut-out removes the trim-out, and a trim-in of 1 goes with
            // it, so both edges reset.
            if (new[] { 0UL, ComputedCutOut() }.Any(v => t.End.Value.NearEquals(v, 5)))
            {
                clip.TrimOutTime = null;
                if (clip.TrimInTime == 1)
                {
                    clip.TrimInTime = null;
                }
                return true;
            }

            clip.TrimOutTime = t.End.Value;

            if (ComputedTrimInStart() > ComputedTrimOutEnd())
            {
                clip.TrimInTime = null;
            }

            if (ComputedTrimOutEnd() < ComputedTrimInStart() + MinimumCutLength)
            {
                // Pushes the trim-out forward to the trim-in plus the minimum, capped at the
                // cut-out.
                clip.TrimOutTime = Math.Min(ComputedTrimInStart() + MinimumCutLength, ComputedCutOut());
            }

            return true;
        }

        return false;
    }

    public static bool SetCutTrim(
        this CustomerClipRowBaseViewModel clip,
        PlayRangeTrimming trimming,
        double? maximumEndTime)
    {
        if (trimming.Type != PlayRangeTrimming.RangeType.Cut)
            return false;

        if (maximumEndTime == null)
            return false;

        ulong ComputedCutIn()
        {
            return clip.StartTime.GetValueOrDefault();
        }

        ulong ComputedCutOut()
        {
            return clip.EndTime ?? (ulong)maximumEndTime.Value;
        }

        // Exactly one edge must be given; both or neither return false with the clip unchanged.
        if (trimming.Start.HasValue == trimming.End.HasValue)
            return false;

        ulong MinimumCutLength = global::Pelberia.Editor.Model.Constants.Playback.CutMinimumDuration;

        if (trimming.Start != null)
        {
            clip.StartTime = Math.Max(clip.MinimumStartTime, trimming.Start.Value);

            if (ComputedCutIn() > ComputedCutOut())
            {
                // A start past the cut-out moves EndTime to the start plus the minimum, capped at
                // maximumEndTime.
                clip.EndTime = Math.Min(ComputedCutIn() + MinimumCutLength, (ulong)maximumEndTime.Value);
            }

            if (ComputedCutOut() < ComputedCutIn() + MinimumCutLength)
            {
                // If that cap left the gap short, the start is pulled back from the cut-out, still
                // not below MinimumStartTime.
                clip.StartTime = Math.Max(ComputedCutOut().SubtractBounded(MinimumCutLength), clip.MinimumStartTime);
            }

            return true;
        }

        if (trimming.End != null)
        {
            clip.EndTime = trimming.End;

            if (ComputedCutIn() > ComputedCutOut())
                clip.StartTime = Math.Max(clip.MinimumStartTime, ComputedCutOut().SubtractBounded(MinimumCutLength));

            var needRecalculate = clip.StartTime == null
                                  && clip.EndTime == null;

            // A short gap, or both cut edges reading null, extends EndTime to the cut-in plus the
            // minimum, capped at maximumEndTime.
            if (ComputedCutOut() < ComputedCutIn() + MinimumCutLength || needRecalculate)
            {
                clip.EndTime = Math.Min(ComputedCutIn() + MinimumCutLength, (ulong)maximumEndTime.Value);
            }

            return true;
        }

        return false;
    }
}
