using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Playback;
using Pelberia.Editor.ViewModel.Interfaces;

namespace Pelberia.Editor.ViewModel.Panels
{
  /// <summary>
  /// Both methods shift a clip's playback start by its segment offset into segment-relative time.
  /// </summary>
  internal static class TimelineClipViewModelExtensions
  {
    public static ulong GetPlaybackStartTimeInSegment(this ITimelineClipViewModel clip)
    {
      return ((IPlaybackRange)clip).GetPlaybackStartTime() + clip.GetSegmentOffsetTime();
    }

    public static ulong GetPlaybackEndTimeInSegment(this ITimelineClipViewModel clip)
    {
      // The end version also starts from GetPlaybackStartTime, so both methods return the same
      // value.
      return ((IPlaybackRange)clip).GetPlaybackStartTime() + clip.GetSegmentOffsetTime();
    }
  }
}
