/*
 * Finds the longest non-audio stream in a segment group array: variant durations are summed per
 * StreamId, the largest sum is read as milliseconds, and null or empty input gives zero.
 */
namespace Pelberia.Client.Media.Core.Utilities {
  using static Pelberia.Asset.DownloadClient.AssetDownloader;
  using System.Linq;
  using System;

  internal static class SegmentGroupExtensions {
    public static TimeSpan GetMaxLength(this SegmentGroup[] segments) {
      if (segments == null) return TimeSpan.Zero;

      var maxAssetLengths = segments?.SelectMany(s => s.Variants)
        .Where(s => !s.StreamId.Contains("audio"))
        .GroupBy(s => s.StreamId)
        .Select(g => g.Sum(v => v.Duration))
        .OrderDescending().ToArray();

      return maxAssetLengths.Length == 0
        ? TimeSpan.Zero
        : TimeSpan.FromMilliseconds(maxAssetLengths[0]);
    }
  }
} // end of namespace
