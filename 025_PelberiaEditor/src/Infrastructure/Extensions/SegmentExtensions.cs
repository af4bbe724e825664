/*
 * Matches an edit's clips to the edit's segments. Segments are grouped by asset id, a clip's first
 * File media source picks the group, and the clip's playback range picks a segment within it. A
 * segment that fully contains the clip is chosen at once; otherwise the segment overlapping the
 * clip the most is chosen. The public helpers build the grouping once per call and reuse it for
 * every clip, while the export checks decide only by edit type and load state.
 */
using Pelberia.Data;
using Pelberia.Editor.Infrastructure.Content;
using LanvaLix.Editor;

namespace Pelberia.Editor.Infrastructure.Extensions;

public static class SegmentExtensions
{
    /// <summary>
    /// Gets the Segment associated with the particular clip. If a match cannot be found,
    /// selects one of the overlapping segments, or is null if no match.
    /// </summary>
    public static Segment GetSegmentForClip(this CustomerClipState clip, CustomerEditState customerEditState)
    {
        var assetSegments = customerEditState.GetSegmentsGroupedByAssetId();
        return clip.GetSegmentForClip(assetSegments);
    }

    public static IEnumerable<(CustomerClipState clip, Segment segment)> GetSegmentsForClips(this IEnumerable<CustomerClipState> clips, CustomerEditState customerEditState)
    {
        // The grouping is built once, before any clip is looked up, and the pairs are produced
        // lazily as the caller iterates.
        var assetSegments = customerEditState.GetSegmentsGroupedByAssetId();

        foreach (var clip in clips)
        {
            yield return (clip, clip.GetSegmentForClip(assetSegments));
        }
    }

    public static IEnumerable<Segment> GetSegmentsForEdit(this CustomerEditState customerEditState)
        => customerEditState.GetSegmentsGroupedByAssetId().Values.SelectMany(x => x).DistinctBy(x => x.Id);

    public static bool CanExportVideoSegments(this CustomerEditState? customerEditState, bool isEditLoaded)
        => customerEditState != null && customerEditState.Data.CanExportVideoSegments(isEditLoaded);

    /// <summary>
    /// Highlight and VideoSegment edits need the edit to be loaded; RecordingsSegment edits can
    /// always export; null or any other type gives false.
    /// </summary>
    public static bool CanExportVideoSegments(this CustomerEdit? customerEdit, bool isEditLoaded)
        => customerEdit switch
        {
            { EditType: EditType.Highlight or EditType.VideoSegment } when isEditLoaded => true,
            { EditType: EditType.RecordingsSegment } => true,
            _ => false
        };

    private static Dictionary<string, List<Segment>> GetSegmentsGroupedByAssetId(this CustomerEditState edit)
    {
        // Each distinct AssetId becomes one key listing its segments in their original order.
        var assetSegments = edit.Data.Segments.GroupBy(s => s.AssetId)
            .ToDictionary(g => g.Key, g => g.ToList());

        return assetSegments;
    }

    private static Segment GetSegmentForClip(this CustomerClipState clip,
        Dictionary<string, List<Segment>> segmentsGroupedByAssetId)
    {
        // Only the first source of File type counts, and its MediaIdentifier is used as the asset
        // id key.
        var matchingSource = clip.Data.CustomerClip.MediaSources?
            .FirstOrDefault(d => d.SourceType == MediaSourceType.File);

        if (matchingSource == null || !segmentsGroupedByAssetId.ContainsKey(matchingSource.MediaIdentifier))
        {
            return null;
        }

        var assetSegments = segmentsGroupedByAssetId[matchingSource.MediaIdentifier];

        return GetSegmentForClip(clip, assetSegments);
    }

    private static Segment GetSegmentForClip(CustomerClipState clip, List<Segment> assetSegments)
    {
        var timings = new DirectPlaybackTimings(clip);

        var clipStart = (uint)timings.GetPlaybackStartTime();
        var clipEnd = (uint)timings.GetPlaybackEndTime();

        Segment target = null;

        var overlaps = new List<(Segment possible, ulong overlap)>();

        foreach (var segment in assetSegments)
        {
            // Containment wins outright: a segment from 100 to 500 holds a clip from 200 to 300,
            // so it is returned without checking later segments.
            if (segment.StartTime <= clipStart && clipEnd <= segment.EndTime)
            {
                target = segment;
                break;
            }

            if (clipStart < segment.StartTime && segment.EndTime < clipEnd)
            {
                // The segment lies strictly inside the clip, so the overlap is the segment's full
                // length.
                overlaps.Add((segment, segment.EndTime - segment.StartTime));
            }
            else if (clipStart < segment.StartTime && clipEnd > segment.StartTime)
            {
                // The segment starts inside the clip and runs to or past its end: clip 200 to 600
                // and segment 400 to 900 overlap by 200.
                overlaps.Add((segment, clipEnd - segment.StartTime));
            }
            else if (clipStart < segment.EndTime && clipEnd > segment.EndTime)
            {
                // The segment ends inside the clip: clip 200 to 600 and segment 100 to 300 overlap
                // by 100.
                overlaps.Add((segment, segment.EndTime - clipStart));
            }
        }

        if (target != null)
        {
            return target;
        }

        if (!overlaps.Any())
        {
            return null;
        }

        // OrderByDescending is stable, so among equal overlaps the earliest segment in the group
        // wins.
        return overlaps.OrderByDescending(c => c.overlap).FirstOrDefault().possible;
    }
}
