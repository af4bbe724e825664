/*
 * View models for the interval line of a timeline. Each interval holds a raw position and
 * duration, the start offset within its source segment, a clamped sync progress and a media
 * presence state. Scaled values are computed from Scale on each read. A segmented subclass adds a
 * collection of display entries, each with a state and a length in milliseconds. Capturing
 * intervals report a fixed buffer length, which TimingViewModel sums when sizing the timeline.
 */
using System;
using ReactiveUI;
using SkiaSharp;
using Pelberia;

namespace Pelberia.Client.Controls.Timeline
{
    public class IntervallineViewModel : ReactiveObject
    {
        private double _position;
        private double _duration;
        private double _segmentStartTime;
        private bool _isDurationLocked;

        private double _syncProgress;

        private MediaPresenceState _mediaState;
        private bool _isPresentRemotely;

        /// <summary>
        /// Drawn once per instance, so equal-looking intervals hash differently and the hash stays
        /// the same when properties are mutated.
        /// </summary>
        private readonly int _hash = Guid.NewGuid().GetHashCode();

        /// <summary>
        /// Only a Capturing interval reports a buffer, equal to Defaults.Durations.FixedDurationMs;
        /// every other state gives 0. Changing MediaState raises no notification for this property.
        /// </summary>
        public float BufferDuration => MediaState == MediaPresenceState.Capturing ? Defaults.Durations.FixedDurationMs : 0f;

        public double Position
        {
            get { return _position; }
            set { this.RaiseAndSetIfChanged(ref _position, value); }
        }

        /// <summary>
        /// ScaledPosition, ScaledDuration and RawLength are computed on read and raise no change
        /// notification of their own.
        /// </summary>
        public double ScaledPosition
        {
            get { return _position * Scale; }
        }

        public double Duration
        {
            get { return _duration; }
            set { this.RaiseAndSetIfChanged(ref _duration, value); }
        }

        public double SegmentStartTime
        {
            get { return _segmentStartTime; }
            set { this.RaiseAndSetIfChanged(ref _segmentStartTime, value); }
        }

        public bool IsDurationLocked
        {
            get { return _isDurationLocked; }
            set { this.RaiseAndSetIfChanged(ref _isDurationLocked, value); }
        }

        public double ScaledDuration
        {
            get { return _duration * Scale; }
        }

        public double RawLength
        {
            get { return _position + _duration; }
        }

        public double SyncProgress
        {
            get { return _syncProgress; }
            set
            {
                // The value is clamped to 0–100 before storing. For example, -5 is stored as 0 and
                // 140 as 100.
                value = System.Math.Max(0, value);
                value = System.Math.Min(100, value);
                this.RaiseAndSetIfChanged(ref _syncProgress, value);
            }
        }

        public MediaPresenceState MediaState
        {
            get { return _mediaState; }
            set { this.RaiseAndSetIfChanged(ref _mediaState, value); }
        }

        public bool IsPresentRemotely
        {
            get { return _isPresentRemotely; }
            set { this.RaiseAndSetIfChanged(ref _isPresentRemotely, value); }
        }

        internal bool IsFirst { get; set; }
        internal bool IsLast { get; set; }

        public override int GetHashCode()
        {
            return _hash;
        }

        /// <summary>
        /// Maps a position in the source media onto the timeline. For example, Position 10000,
        /// SegmentStartTime 2000 and absolute position 5000 give 13000.
        /// </summary>
        public double GetTimelinePosition(double absolutePosition)
        {
            return Position + absolutePosition - SegmentStartTime;
        }

        public double Scale { get; internal set; } = 1;

        public enum MediaPresenceState
        {
            None,
            Capturing,
            Completed,
            Invalid,
            Partial
        }

        public IntervallineViewModel()
        {
        }
    }

    public class IntervallineSegmentedViewModel : IntervallineViewModel
    {
        private DynamicData.Binding.ObservableCollectionExtended<SegmentDisplayData> _segments;

        public DynamicData.Binding.ObservableCollectionExtended<SegmentDisplayData> Segments
        {
            get { return _segments; }
            set { this.RaiseAndSetIfChanged(ref _segments, value); }
        }
    }

    public class SegmentDisplayData
    {
        public SegmentState State { get; set; }
        public double DurationInMs { get; set; }
    }
}
