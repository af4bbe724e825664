using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Playback;
using Pelberia.Editor.ViewModel.Interfaces;

namespace Pelberia.Editor.ViewModel.Panels
{
  /// <summary>
  /// Both methods shift a clip's playback start or end by its segment offset into segment-relative time.
  /// </summary>
  internal static class TimelineClipViewModelExtensions
  {
    public static ulong GetPlaybackStartTimeInSegment(this ITimelineClipViewModel clip)
    {
      return clip.GetPlaybackStartTime() + clip.GetSegmentOffsetTime();
    }

    public static ulong GetPlaybackEndTimeInSegment(this ITimelineClipViewModel clip)
    {
      // The end version starts from GetPlaybackEndTime.
      return clip.GetPlaybackEndTime() + clip.GetSegmentOffsetTime();
    }
  }
}
