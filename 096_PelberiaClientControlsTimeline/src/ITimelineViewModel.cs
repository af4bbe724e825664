/*
 * Contract for timeline state: home and away team descriptors, duration, playback position, scroll
 * offset, a loading flag, interval and score lines, and a SelectionChanged event.
 */
namespace Pelberia.Client.Controls.Timeline
{
    public interface ITimelineViewModel
    {
        TeamDescriptorViewModel Away { get; set; }

        double Duration { get; set; }

        TeamDescriptorViewModel Home { get; set; }

        List<IntervallineViewModel> IntervalsLine { get; set; }

        bool IsLoading { get; set; }

        double Position { get; set; }

        List<ScoreViewModel> ScoreLine { get; set; }

        double ScrollOffset { get; set; }

        event Action? SelectionChanged;
    }
}
