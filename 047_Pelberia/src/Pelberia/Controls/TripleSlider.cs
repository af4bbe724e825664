/*
 * A slider control with three thumbs on a TripleTrack template part, holding MinValue, Value and
 * MaxValue inside the Minimum..Maximum range. Thumb drag events bubble up to class handlers
 * registered once per type. Each handler finds which thumb moved by comparing it with the track's
 * MinThumb, ValueThumb and MaxThumb. The drag-delta path then reads the track's value for that
 * thumb, snaps it to ticks, writes it into the slider's property and raises the thumb's event only
 * when the snapped value has changed. Range changes re-clamp all three values. Pointer presses are
 * reported as a percentage of the track width, with a single press held back 200 ms so a double
 * press can cancel it.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.LogicalTree;
using Avalonia.Reactive;
using Avalonia.Utilities;
using System;
using System.Reactive.Linq;
using System.Reactive.Disposables;

namespace Pelberia.Controls
{
    /// <summary>
    /// A slider with a value thumb between a min and a max thumb on a TripleTrack: TripleSliderEx
    /// without its custom pair.
    /// </summary>
    public class TripleSlider : TemplatedControl
    {
        /// <summary>
        /// Shares RangeBase's property identity through AddOwner; the default is 0 and the default
        /// binding mode is one-way.
        /// </summary>
        public static readonly StyledProperty<double> MinimumProperty =
            RangeBase.MinimumProperty.AddOwner<TripleSlider>(new StyledPropertyMetadata<double>(0, BindingMode.OneWay));

        /// <summary>
        /// The coerce keeps Maximum at or above Minimum, so setting Maximum to 5 while Minimum is
        /// 10 stores 10.
        /// </summary>
        public static readonly StyledProperty<double> MaximumProperty =
            RangeBase.MaximumProperty.AddOwner<TripleSlider>(new StyledPropertyMetadata<double>(100, BindingMode.OneWay,
                coerce: (o, v) => Math.Max(v, o.GetValue(MinimumProperty))));

        /// <summary>
        /// A direct property backed by _minValue and bound two-way by default; unlike Value, it has
        /// no coerce, so range changes re-clamp it by hand in OnPropertyChanged.
        /// </summary>
        public static readonly DirectProperty<TripleSlider, double> MinValueProperty =
            RangeSlider.MinValueProperty.AddOwner<TripleSlider>(o => o.MinValue, (o, v) => o.MinValue = v, 0, BindingMode.TwoWay);

        /// <summary>
        /// The coerce clamps Value into Minimum..Maximum whenever either bound is re-coerced.
        /// </summary>
        public static readonly StyledProperty<double> ValueProperty =
            RangeBase.ValueProperty.AddOwner<TripleSlider>(new StyledPropertyMetadata<double>(50, BindingMode.TwoWay,
                coerce: (o, v) => MathUtilities.Clamp(v, o.GetValue(MinimumProperty), o.GetValue(MaximumProperty))));

        public static readonly DirectProperty<TripleSlider, double> MaxValueProperty =
            RangeSlider.MaxValueProperty.AddOwner<TripleSlider>(o => o.MaxValue, (o, v) => o.MaxValue = v, 100, BindingMode.TwoWay);


        public static readonly StyledProperty<Orientation> OrientationProperty =
            AvaloniaProperty.Register<TripleSlider, Orientation>(nameof(Orientation));

        public static readonly StyledProperty<bool> IsSnapToTickEnabledProperty =
       AvaloniaProperty.Register<TripleSlider, bool>(nameof(IsSnapToTickEnabled));

        public static readonly StyledProperty<double> TickFrequencyProperty =
            AvaloniaProperty.Register<TripleSlider, double>(nameof(TickFrequency));


        /// <summary>
        /// Set only in OnApplyTemplate; the pointer and drag handlers read it, so they rely on the
        /// template having been applied.
        /// </summary>
        private TripleTrack _track = null!;
        private double _minValue;
        private double _maxValue;
        /// <summary>
        /// The pending single-press timer; pressing again or double-pressing disposes it before
        /// PressedPointer can fire.
        /// </summary>
        private IDisposable? _disposable;

        /// <summary>
        /// The delta events pass the slider as sender and the snapped value as argument, while the
        /// started and completed events pass the thumb itself as sender.
        /// </summary>
        public event EventHandler<double>? MinValueThumbDragDelta;
        public event EventHandler<double>? MaxValueThumbDragDelta;
        public event EventHandler<double>? ValueThumbDragDelta;
        public event EventHandler<double>? MinValueThumbDragCompleted;
        public event EventHandler<double>? MaxValueThumbDragCompleted;
        public event EventHandler<double>? ValueThumbDragCompleted;

        public event EventHandler<double>? MinValueThumbDragStarted;
        public event EventHandler<double>? MaxValueThumbDragStarted;
        public event EventHandler<double>? ValueThumbDragStarted;

        /// <summary>
        /// The argument is the press position as a percentage of the track width, and both press
        /// events carry it.
        /// </summary>
        public event EventHandler<double>? PressedPointer;
        public event EventHandler<double>? DoublePressedPointer;

        static TripleSlider()
        {
            // Keeps the :vertical and :horizontal pseudo-classes in step with Orientation so
            // styles can select on them.
            PseudoClassHelper.PseudoClass<TripleSlider, Orientation>(OrientationProperty, o => o == Orientation.Vertical, ":vertical", o => o.PseudoClasses);
            PseudoClassHelper.PseudoClass<TripleSlider, Orientation>(OrientationProperty, o => o == Orientation.Horizontal, ":horizontal", o => o.PseudoClasses);
            // Registered with bubble routing so drags on thumbs deep in the template reach the
            // slider.
            Thumb.DragDeltaEvent.AddClassHandler<TripleSlider>((x, args) => x.OnThumbDragDelta(args), RoutingStrategies.Bubble);
            Thumb.DragCompletedEvent.AddClassHandler<TripleSlider>((x, args) => x.OnDragCompletedEvent(args), RoutingStrategies.Bubble);
            Thumb.DragStartedEvent.AddClassHandler<TripleSlider>((x, args) => x.OnDragStartedEvent(args), RoutingStrategies.Bubble);

            InputElement.PointerPressedEvent.AddClassHandler<TripleSlider>((x, args) => x.OnPointerPressedEvent(args), RoutingStrategies.Bubble);
        }

        // Variables to store last reported value for each thumb to avoid duplicate event firing
        private double lastReportedMinValue = 0.0d;
        private double lastReportedValue = 0.0d;
        private double lastReportedMaxValue = 0.0d;

        public TripleSlider()
        {
            PseudoClassHelper.InitPseudoClasses(this);
        }

        public Orientation Orientation
        {
            get { return GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public bool IsSnapToTickEnabled
        {
            get { return GetValue(IsSnapToTickEnabledProperty); }
            set { SetValue(IsSnapToTickEnabledProperty, value); }
        }

        public double TickFrequency
        {
            get { return GetValue(TickFrequencyProperty); }
            set { SetValue(TickFrequencyProperty, value); }
        }

        public double Minimum
        {
            get => GetValue(MinimumProperty);
            set
            {
                value = ValidateMinimum(value);
                SetValue(MinimumProperty, value);
                // Maximum is re-validated before the three values, so their clamps use the new
                // range; setting Minimum to 120 while Maximum is 100 raises Maximum to 120, and
                // MinValue, Value and MaxValue then all clamp to 120.
                Maximum = ValidateMaximum(Maximum);
                MinValue = ValidateMinValue(MinValue);
                Value = ValidateValue(Value);
                MaxValue = ValidateMaxValue(MaxValue);
            }
        }

        public double Maximum
        {
            get => GetValue(MaximumProperty);
            set
            {
                value = ValidateMaximum(value);
                SetValue(MaximumProperty, value);
                // Each value is re-clamped through its own setter, so a lowered Maximum pulls down
                // any value above it.
                MinValue = ValidateMinValue(MinValue);
                Value = ValidateValue(Value);
                MaxValue = ValidateMaxValue(MaxValue);
            }
        }

        public double MinValue
        {
            get { return _minValue; }
            set
            {
                value = ValidateMinValue(value);
                // SetAndRaise raises a change notification only when the clamped value differs
                // from the stored one.
                SetAndRaise(MinValueProperty, ref _minValue, value);
            }
        }

        public double Value
        {
            get => GetValue(ValueProperty);
            set
            {
                value = ValidateValue(value);
                SetValue(ValueProperty, value);
            }
        }

        public double MaxValue
        {
            get { return _maxValue; }
            set
            {
                value = ValidateMaxValue(value);
                SetAndRaise(MaxValueProperty, ref _maxValue, value);
            }
        }


        /// <summary>
        /// The template must contain a TripleTrack named PART_Track. The logical children are
        /// cleared first so that reapplying a template does not keep the previous track as a child.
        /// </summary>
        protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
        {
            LogicalChildren.Clear();
            _track = e.NameScope.Get<TripleTrack>("PART_Track");
            LogicalChildren.Add(_track);
        }

        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);
            // Also runs when the range comes from a binding or style, which bypasses the CLR
            // setters above.
            if (change.Property == MinimumProperty || change.Property == MaximumProperty)
            {
                // Only a Minimum change can leave Maximum below Minimum, so Maximum is coerced
                // first and Value's clamp then sees the corrected range.
                if (change.Property == MinimumProperty)
                    CoerceValue(MaximumProperty);
                CoerceValue(ValueProperty);
                // These self-assignments re-run the setters' clamps, because direct properties
                // have no coerce callback.
                MinValue = MinValue;
                MaxValue = MaxValue;
            }
        }

        private static void ValidateDouble(double value, string property)
        {
            // Finite values pass, including negative ones; NaN or either infinity throws
            // ArgumentException naming the property.
            if (double.IsInfinity(value) || double.IsNaN(value))
                throw new ArgumentException($"{value} is not a valid value for {property}.");
        }

        private double ValidateMinimum(double value)
        {
            ValidateDouble(value, "Minimum");
            return value;
        }

        private double ValidateMaximum(double value)
        {
            ValidateDouble(value, "Maximum");
            // Never below Minimum: with Minimum 10, a value of 5 becomes 10.
            return Math.Max(value, Minimum);
        }

        /// <summary>
        /// Value, MinValue and MaxValue are each clamped only to
        /// Minimum..Maximum. No ordering between them is enforced here.
        /// </summary>
        private double ValidateValue(double value)
        {
            ValidateDouble(value, "Value");
            return MathUtilities.Clamp(value, Minimum, Maximum);
        }

        private double ValidateMinValue(double value)
        {
            ValidateDouble(value, "MinValue");
            return MathUtilities.Clamp(value, Minimum, Maximum);
        }

        private double ValidateMaxValue(double value)
        {
            ValidateDouble(value, "MaxValue");
            return MathUtilities.Clamp(value, Minimum, Maximum);
        }


        protected virtual void OnPointerPressedEvent(PointerPressedEventArgs e)
        {
            // X is scaled by 100 before dividing by the width, so X = 75 on a 300-wide track gives
            // 25; the result is not clamped, and a zero-width track reports 0.
            double position = e.GetPosition(_track).X * 100;
            double trackWidth = _track.Bounds.Width;
           double position2 = 0.0d;

            if (trackWidth > 0)
            {
                position2 = position / trackWidth;
            }

            // Every press cancels any single-press report still waiting on its timer.
            _disposable?.Dispose();
            _disposable = null;

            // The second press of a double click arrives before the first press's 200 ms timer
            // fires, and the disposal above has cancelled that timer, so only DoublePressedPointer
            // is raised.
            if(e.ClickCount >= 2)
            {
                DoublePressedPointer?.Invoke(this, position2);
                return;
            }

           // Observable.Timer emits once, so the handler runs at most once per press, 200 ms after
           // it, via ObserveOnUI.
           _disposable = Observable.Timer(TimeSpan.FromMilliseconds(200)).Take(1).ObserveOnUI().Subscribe((_) =>  
            {
                PressedPointer?.Invoke(this, position2);
            });
        }

        protected virtual void OnDragStartedEvent(VectorEventArgs e)
        {
            // Drag events from anything other than one of the track's three thumbs are ignored.
            if (e.Source is not Thumb thumb) return;

            // A thumb that is none of the track's three raises nothing.
            if (_track.MinThumb == thumb)
            {
                // Resetting the last reported value here means a first delta that snaps back to
                // the starting position raises no delta event.
                lastReportedMinValue = MinValue;
                MinValueThumbDragStarted?.Invoke(thumb, MinValue);
            }
            else if (_track.ValueThumb == thumb)
            {
                lastReportedValue = Value;
                ValueThumbDragStarted?.Invoke(thumb, Value);
            }
            else if (_track.MaxThumb == thumb)
            {
                lastReportedMaxValue = MaxValue;
                MaxValueThumbDragStarted?.Invoke(thumb, MaxValue);
            }
        }

        protected virtual void OnDragCompletedEvent(VectorEventArgs e)
        {
            // Completion passes the slider's current property value, that is, the last value a
            // delta wrote.
            if (e.Source is not Thumb thumb) return;

            if (_track.MinThumb == thumb)
            {
                MinValueThumbDragCompleted?.Invoke(thumb, MinValue);
            }
            else if (_track.ValueThumb == thumb)
            {
                ValueThumbDragCompleted?.Invoke(thumb, Value);
            }
            else if (_track.MaxThumb == thumb)
            {
                MaxValueThumbDragCompleted?.Invoke(thumb, MaxValue);
            }
        }

        /// <summary>
        /// The track has already moved the thumb, so its value is read from _track rather than from
        /// the slider's properties.
        /// </summary>
        protected virtual void OnThumbDragDelta(VectorEventArgs e)
        {
            // Type guard to ensure the source is a valid Thumb
            if (e.Source is not Thumb thumb) return;

            if (_track.MinThumb == thumb) 
            {
                double minTickValue = _track.MinValue;

                // Snap value according to TickFrequency
                minTickValue = SnapToTick(_track.MinValue);

                // Track the last reported value for MinValue to avoid duplicate event triggers
                if (Math.Abs(minTickValue - lastReportedMinValue) > double.Epsilon)
                {
                    // A drag from 12 to 14 with TickFrequency 10 snaps to 10 both times, so only
                    // the first change raises MinValueThumbDragDelta.
                    lastReportedMinValue = minTickValue;  // Store the new value

                    // Goes through ValidateMinValue, so the stored value is clamped again to the
                    // range.
                    MinValue = minTickValue;

                    MinValueThumbDragDelta?.Invoke(this, minTickValue);  // Trigger event
                }
            }
            else if (_track.ValueThumb == thumb)
            {
                double valueTickValue = _track.Value;

                // Snap value according to TickFrequency
                valueTickValue = SnapToTick(_track.Value);

                // Track the last reported value for Value to avoid duplicate event triggers
                if (Math.Abs(valueTickValue - lastReportedValue) > double.Epsilon)
                {
                    // Same snapping and duplicate check as for the min thumb, applied to the value
                    // thumb.
                    lastReportedValue = valueTickValue;  // Store the new value

                    Value = valueTickValue;

                    ValueThumbDragDelta?.Invoke(this, valueTickValue);  // Trigger event
                }
            }
            else if (_track.MaxThumb == thumb)
            {
                
                double maxTickValue = _track.MaxValue;

                // Snap value according to TickFrequency
                maxTickValue = SnapToTick(_track.MaxValue);

                // Track the last reported value for MaxValue to avoid duplicate event triggers
                if (Math.Abs(maxTickValue - lastReportedMaxValue) > double.Epsilon)
                {
                    // Same snapping and duplicate check, applied to the max thumb.
                    lastReportedMaxValue = maxTickValue;  // Store the new value

                    MaxValue = maxTickValue;

                    MaxValueThumbDragDelta?.Invoke(this, maxTickValue);  // Trigger event
                }
            }
        }

        /// <summary>
        /// The value is first clamped into Minimum..Maximum. With snapping on, Minimum 0,
        /// TickFrequency 10 and value 14, Math.Round(1.4) gives a tick of 10, the next tick is 20
        /// and the midpoint is 15, so 14 stays at 10. A value of 16 rounds to 20 directly.
        /// </summary>
        private double SnapToTick(double value)
        {
            // Ensure the value stays within bounds
            value = Math.Max(Minimum, Math.Min(Maximum, value));

            // If snapping is enabled and TickFrequency is valid
            if (IsSnapToTickEnabled && TickFrequency > 0)
            {
                // Math.Round uses its default midpoint rounding here, so an exact half such as 1.5
                // goes to the even neighbour, 2.
                double snappedValue = Minimum + Math.Round((value - Minimum) / TickFrequency) * TickFrequency;
                // Ensure the snapped value doesn't exceed the maximum
                double nextTickValue = Math.Min(Maximum, snappedValue + TickFrequency);

                // Snap to the closest tick between the current and next tick value
                // If the value is closer to the next tick, snap to that; otherwise, snap to the current tick
                value = value > (snappedValue + nextTickValue) / 2 ? nextTickValue : snappedValue;
            }

            // With snapping off or TickFrequency at 0 or below, only the clamped value is
            // returned.
            return value;
        }
    }
}
