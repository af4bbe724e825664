/*
 * Feeds four duration strings to the date and time range dialog, with the start set to tomorrow,
 * and compares the dialog's validation result with the expected answer.
 */
using Pelberia.Editor.Infrastructure.Events.Reactive;
using Pelberia.Editor.ViewModel.ViewModel.Dialogs;

namespace Pelberia.Tests.EditorApp;

public class SacsDateTimeRangeRulesTests
{
    [Theory]
    [InlineData("00:30", true)]
    [InlineData("00:04", false)]   // shorter than 5 minutes
    [InlineData("05:00", false)]   // not less than 5 hours
    [InlineData("half an hour", false)]
    public void The_recording_duration_must_be_hh_mm_from_5_minutes_to_under_5_hours(string duration, bool valid)
    {
        using var range = new SacsDateTimeRangeViewModel(new ReactiveEventManager());
        range.StartRecordingDate = DateTime.Today.AddDays(1);

        range.DurationString = duration;

        // The whole validation context is asked, so the result turns on the duration only while
        // the other fields pass.
        Assert.Equal(valid, range.ValidationContext.GetIsValid());
    }
}
