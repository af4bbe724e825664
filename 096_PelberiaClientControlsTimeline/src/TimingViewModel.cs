/*
 * Owns the time axis of a host timeline: the current position, the shown and total durations, and
 * the zoom scale with its normalized factor. The Duration and Scale setters run under the host's
 * TimingLock. A changed, non-zero Duration triggers Rescale, which either asks the host to fit or
 * reapplies the stored factor across the current scale range. Setting Scale clamps to the host's
 * scroll limits and shifts the horizontal offset so the viewport keeps its place.
 * LockPositionChange blocks normal position writes, while DragToPosition bypasses that lock.
 */
using System.Linq;
using ReactiveUI;
using Pelberia;

namespace Pelberia.Client.Controls.Timeline
{
    public class TimingViewModel : ReactiveObject
    {
        /// <summary>
        /// The host supplies the lock, scroll limits and intervals line. Setters and sums
        /// dereference it, so it has to be non-null.
        /// </summary>
        private readonly BaseTimelineViewModel _host;

        #region Position

        /// <summary>
        /// While true, the Position setter ignores writes; DragToPosition still moves the position.
        /// </summary>
        private bool _positionChangeLocker;
        private double _position;

        public double Position
        {
            get { return _position; }
            internal set
            {
                if (!_positionChangeLocker)
                {
                    this.RaiseAndSetIfChanged(ref _position, value);
                    // ScaledPosition is raised even when the stored value did not change.
                    this.RaisePropertyChanged(nameof(ScaledPosition));
                }
            }
        }

        internal double ScaledPosition
        {
            get { return _position * Scale; }
        }

        #endregion Position

        #region Duration

        private double _duration;
        /// <summary>
        /// Fixed period/length of content to be shown on the timeline.
        /// Note: Total duration is same as Duration by default.
        /// </summary>
        public double Duration
        {
            get { return _duration; }
            set
            {
                using var timingLock = _host.TimingLock.EnterScope();
                // Only a real change announces the scaled value, the buffer sum and the total
                // without buffers.
                if (this.TrySetAndRaiseIfChanged(ref _duration, value))
                {
                    this.RaiseAndSetIfChanged(ref _duration, value);

                    this.RaisePropertyChanged(nameof(ScaledDuration));
                    this.RaisePropertyChanged(nameof(RawTotalDurationNoBuffer));
                    this.RaisePropertyChanged(nameof(BuffersDuration));

                    // A zero duration skips Rescale and leaves the current scale in place.
                    if (value != 0)
                    {
                        Rescale();
                    }
                }
            }
        }

        private double _totalDuration;
        /// <summary>
        /// Total period/length of content (beyond what's shown on interval line!) associated with timeline.
        /// Note: This can be longer than the Duration property. In that case in some alternate view mode user can scroll/jump through Total duration.
        /// </summary>
        public double TotalDuration
        {
            get { return _totalDuration; }
            set
            {
                // RawTotalDurationNoBuffer is raised on every set, whether or not the value
                // changed.
                this.RaiseAndSetIfChanged(ref _totalDuration, value);
                this.RaisePropertyChanged(nameof(RawTotalDurationNoBuffer));
            }
        }

        internal double ScaledDuration
        {
            get { return _duration * Scale; }
        }

        /// <summary>
        /// Total length minus the capture buffers of all intervals. For example, a total of 60000
        /// with one capturing interval of buffer B gives 60000 − B.
        /// </summary>
        internal double RawTotalDurationNoBuffer
        {
            get { return _totalDuration - BuffersDuration; }
        }

        internal double BuffersDuration
        {
            // Recomputed on every read by summing BufferDuration over the host's intervals line.
            get { return _host.IntervalsLine.Sum(i => i.BufferDuration); }
        }

        #endregion

        #region Scale

        /// <summary>
        /// _scaleFactor is (scale − ScaleMin) / ScaleLength, which is 0 at the minimum.
        /// ScaleToFactor uses it to restore the same relative zoom over whatever range is current.
        /// </summary>
        private double _scaleFactor;
        private double _scale;

        public double Scale
        {
            get
            {
                return _scale;
            }
            set
            {
                using var timingLock = _host.TimingLock.EnterScope();
                // Enforce defined MIN/MAX scale when setting new value:
                value = System.Math.Max(_host.Scroll.ScaleMin, value);
                value = System.Math.Min(_host.Scroll.ScaleMax, value);

                // Changes within double.Epsilon are ignored, so repeating a clamped value does
                // nothing.
                if (System.Math.Abs(_scale - value) > double.Epsilon)
                {
                    // Captures the position's on-screen x (scaled position plus offset) before the
                    // scale changes, along with the old scale for the proportional fallback.
                    var prevScaledPosition = ScaledPosition + _host.Scroll.HorizontalOffset;
                    var prevScale = _scale;

                    this.RaiseAndSetIfChanged(ref _scale, value);

                    // At the minimum, the factor is pinned to exactly 0.
                    if (System.Math.Abs(_scale - _host.Scroll.ScaleMin) < double.Epsilon)
                    {
                        _scaleFactor = 0;
                    }
                    else
                    {
                        _scaleFactor = (_scale - _host.Scroll.ScaleMin)/_host.Scroll.ScaleLength;
                    }

                    this.RaisePropertyChanged(nameof(ScaledDuration));
                    // When the old on-screen x lies within the content width, the offset keeps it
                    // fixed. For example, position 1000, scale 1 to 2 and offset −200 give x 800,
                    // a new scaled position of 2000 and a new offset of −1200, so x is again 800.
                    // Otherwise the offset is multiplied by new/old scale.
                    this.RaisePropertyChanged(nameof(ScaledPosition));

                    // Recalculate new content offset taking scale into account:
                    if (prevScaledPosition >= 0 && prevScaledPosition < _host.Scroll.HorizontalContentWidth)
                    {
                        // Previous viewport absolute position was on this viewport - Change content position accordingly:
                        _host.Scroll.HorizontalOffset = -(ScaledPosition - prevScaledPosition);
                    }
                    else
                    {
                        // Previous viewport abs. position was elsewhere - notify scrollbar of layout change:
                        _host.Scroll.HorizontalOffset *= _scale/prevScale; // Continuously correct scroll positions for correct scrollbar thumb size.
                    }
                }
            }
        }

        /// <summary>
        /// Both helpers go through the Scale setter, so clamping, the factor update and the offset
        /// correction all apply.
        /// </summary>
        public void SetMinScale()
        {
            Scale = _host.Scroll.ScaleMin;
        }

        public void SetMaxScale()
        {
            Scale = _host.Scroll.ScaleMax;
        }

        public void AdjustScaleByLogStep(double logStep)
        {
            // Zooms multiplicatively: the new scale is the current one times e^logStep. For
            // example, scale 2 with logStep ln 2 gives 4 before clamping, and equal opposite steps
            // cancel. The Max guard keeps Log finite when the scale is 0.
            var logScale = System.Math.Log(System.Math.Max(Scale, double.Epsilon));
            var newScale = System.Math.Exp(logScale + logStep);
            Scale = newScale;
        }
        #endregion

        #region Scale mode

        private ScaleMode _scaleMode;

        public ScaleMode ScaleMode
        {
            get
            {
                return _scaleMode;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _scaleMode, value);
            }
        }
        #endregion

        public TimingViewModel(BaseTimelineViewModel host)
        {
            _host = host;
        }

        /// <summary>
        /// Maps the stored factor back onto the current range. For example, factor 0.5 with
        /// ScaleMin 1 and ScaleLength 9 gives 5.5, which the setter then clamps.
        /// </summary>
        internal void ScaleToFactor()
        {
            Scale = _host.Scroll.ScaleMin + _scaleFactor*_host.Scroll.ScaleLength;
        }

        public void SetDurationByIntervals()
        {
            // Duration becomes the sum of every interval's duration plus its capture buffer, and
            // TotalDuration is set to match. For example, intervals of 30000 and 20000 with none
            // capturing give 50000.
            Duration = _host.IntervalsLine.Sum(i => i.Duration + i.BufferDuration);
            TotalDuration = Duration;
        }

        /// <summary>
        /// Bypasses _positionChangeLocker, so dragging can move the position while normal writes
        /// are locked.
        /// </summary>
        internal void DragToPosition(double position)
        {
            this.RaiseAndSetIfChanged(ref _position, position);
            this.RaisePropertyChanged(nameof(ScaledPosition));
        }

        /// <summary>
        /// The lock is a plain flag, not a counter, so a single UnLockPositionChange releases it
        /// however many times it was locked.
        /// </summary>
        internal void LockPositionChange()
        {
            _positionChangeLocker = true;
        }

        internal void UnLockPositionChange()
        {
            _positionChangeLocker = false;
        }

        /// <summary>
        /// AutoScale delegates to the host to fit the content. Any other mode keeps the previous
        /// relative zoom through ScaleToFactor.
        /// </summary>
        private void Rescale()
        {
            if (ScaleMode == ScaleMode.AutoScale)
            {
                _host.ScaleToFit();
            }
            else
            {
                ScaleToFactor();
            }
        }
    }
}
