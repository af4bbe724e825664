/*
 * Keeps a recording start date, start time and duration text for a dialog, and derives the
 * combined start moment and end moment from them through ReactiveUI property helpers.
 * DurationString is parsed into Duration, the date and time are merged into
 * StartRecordingDateTime, and those two feed EndRecording. Validation rules check the duration
 * text's format and range, and check that the start lies in the future. A one-second clock stream
 * re-runs the start checks when the minute changes, so a start can turn invalid without any edit.
 */
using System;
using System.Reactive.Linq;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using ReactiveUI.Validation.Extensions;
using Pelberia.Data.Utils;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.ViewModel.Abstract;
using Avalonia.VisualTree;
using ReactiveUI.Validation.States;
using System.Reactive.Disposables;

// ReSharper disable PossibleMultipleEnumeration

namespace Pelberia.Editor.ViewModel.ViewModel.Dialogs
{
    public partial class SacsDateTimeRangeViewModel : ViewModelValidationBase
    {
        /// <summary>
        /// Editable text parsed by ParseTimeSpan with the pattern "hh:mm", e.g. "01:30" gives a
        /// duration of 90 minutes.
        /// </summary>
        [Reactive] public partial string DurationString { get; set; }

        private readonly ObservableAsPropertyHelper<TimeSpan?> _duration;
        public TimeSpan? Duration => _duration.Value;

        private readonly ObservableAsPropertyHelper<DateTime> _startRecordingDateTime;
        public DateTime StartRecordingDateTime => _startRecordingDateTime.Value;

        [Reactive] public partial DateTime StartRecordingDate { get; set; }
        [Reactive] public partial TimeSpan StartRecordingTime { get; set; }

        private readonly ObservableAsPropertyHelper<DateTime> _endRecording;
        public DateTime EndRecording => _endRecording.Value;

        [Reactive] public partial DateTime MinimumStartDate { get; set; }

        public SacsDateTimeRangeViewModel(IEventManager eventsManager) : base(eventsManager)
        {
            var start = DateTime.Now.RoundUpToNearestMinutes(15);

            StartRecordingDate = start.Date;
            StartRecordingTime = start.TimeOfDay;
            DurationString = TimeSpan.FromMinutes(30).ToString("hh\\:mm");
            MinimumStartDate = DateTime.Today;

            // Duration becomes null whenever the text does not match the pattern.
            _duration = this
                .WhenAnyValue(o => o.DurationString)
                .Select(ParseTimeSpan)
                .ToProperty(this, nameof(Duration))
                .DisposeWith(Disposables);

            // Only the date part of the date and the hours and minutes of the time are used, so
            // seconds are dropped, e.g. a time of 14:45:30 gives 14:45:00.
            _startRecordingDateTime = this
                .WhenAnyValue(o => o.StartRecordingDate, o => o.StartRecordingTime, (d, t) => (Date: d, Time: t))
                .Select(o => new DateTime(o.Date.Date.Year, o.Date.Date.Month, o.Date.Date.Day, o.Time.Hours, o.Time.Minutes, 0))
                .ToProperty(this, nameof(StartRecordingDateTime))
                .DisposeWith(Disposables);

            // The null filter means that invalid duration text leaves EndRecording at its last
            // valid value instead of clearing it.
            _endRecording = this
                .WhenAnyValue(o => o.StartRecordingDateTime, o => o.Duration, (s, m) => (Start: s, Duration: m))
                .Where(o => o.Duration is not null)
                .Select(o => o.Start.Add(o.Duration.Value))
                .ToProperty(this, nameof(EndRecording))
                .DisposeWith(Disposables);

            // All three duration rules parse the same text. Unparsable text fails every one of
            // them, because null matches neither property pattern.
            this.ValidationRule(viewModel => viewModel.DurationString, duration => ParseTimeSpan(duration) is not null, "Duration must be in format hh:mm")
                .DisposeWith(Disposables);

            // Together with the next rule, this accepts 5 ≤ total minutes < 300, so "00:05" passes
            // and "05:00" fails.
            this.ValidationRule(viewModel => viewModel.DurationString, duration => ParseTimeSpan(duration) is { TotalMinutes: < 60 * 5 }, "Duration must be less than 5 hours")
                .DisposeWith(Disposables);

            this.ValidationRule(viewModel => viewModel.DurationString, duration => ParseTimeSpan(duration) is { TotalMinutes: >= 5 }, "Duration must be greater than 5 minutes")
                .DisposeWith(Disposables);

            // Samples the clock every second and emits on the UI thread only when the minute
            // differs from the previous sample.
            var minuteChanged = Observable.Interval(TimeSpan.FromSeconds(1))
                .Select(_ => DateTime.Now)
                .PairWithPrevious(DateTime.Now)
                .Where(o => o.PreviousValue.TimeOfDay.Minutes != DateTime.Now.Minute)
                .Select(o => o.CurrentValue)
                .ObserveOnUI();

            // Re-evaluated on every minute tick and on every change of the start moment. Fails
            // only for a date before today.
            this.ValidationRule(
                    viewModel => viewModel.StartRecordingDate,
                    minuteChanged.Merge(this.WhenAnyValue(o => o.StartRecordingDateTime)).Select(_ =>
                    {
            
                        return StartRecordingDate < DateTime.Now.Date
                            ? new ValidationState(false, "Start date must be set in future")
                            : ValidationState.Valid;
                    })
                )
                .DisposeWith(Disposables);
            
            // The time check applies only when the start date is today. A start equal to the
            // current time counts as past.
            this.ValidationRule(
                viewModel => viewModel.StartRecordingTime,
                minuteChanged.Merge(this.WhenAnyValue(o => o.StartRecordingDateTime)).Select(_ =>
                {
                    return StartRecordingDate == DateTime.Now.Date && StartRecordingTime <= DateTime.Now.TimeOfDay
                        ? new ValidationState(false, "Start time must be set in future")
                        : ValidationState.Valid;
                })
            )
                .DisposeWith(Disposables);
                 
        }

        /// <summary>
        /// Exact invariant-culture parse. Any other shape returns null rather than throwing.
        /// </summary>
        private static TimeSpan? ParseTimeSpan(string timespan)
        {
            return TimeSpan.TryParseExact(timespan, "hh\\:mm", System.Globalization.CultureInfo.InvariantCulture, out var result)
                ? result
                : null;
        }
    }
}
