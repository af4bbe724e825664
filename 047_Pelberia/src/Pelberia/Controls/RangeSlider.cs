/*
 * RangeSlider is a templated control that keeps two values, MinValue and MaxValue, inside the
 * Minimum..Maximum range. It also keeps CustomMinValue and CustomMaxValue, which are clamped to
 * that same range. Each CLR setter validates its input, and changing Minimum or Maximum re-clamps
 * the values that depend on it. A class handler picks up drag deltas that bubble from the thumbs
 * of the templated DoubleTrack. It reads the thumb's value from the track, clamps it, snaps it to
 * a tick and assigns it. Static converters supply thumb margins so each thumb overhangs the track
 * by ThumbOffset.
 */
using System;
using System.Linq;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;
using Avalonia.Utilities;
using Avalonia.VisualTree;

namespace Pelberia.Controls
{
    public class RangeSlider : TemplatedControl
    {
        public static readonly StyledProperty<double> MinimumProperty =
            RangeBase.MinimumProperty.AddOwner<RangeSlider>(
                new StyledPropertyMetadata<double>(0d, BindingMode.OneWay));

        public static readonly StyledProperty<double> MaximumProperty =
            RangeBase.MaximumProperty.AddOwner<RangeSlider>(
                new StyledPropertyMetadata<double>(100d, BindingMode.OneWay));

        public static readonly DirectProperty<RangeSlider, double> MinValueProperty =
            AvaloniaProperty.RegisterDirect<RangeSlider, double>(
                nameof(MinValue),
                o => o.MinValue,
                (o, v) => o.MinValue = v,
                0d,
                BindingMode.TwoWay);

        public static readonly DirectProperty<RangeSlider, double> MaxValueProperty =
            AvaloniaProperty.RegisterDirect<RangeSlider, double>(
                nameof(MaxValue),
                o => o.MaxValue,
                (o, v) => o.MaxValue = v,
                100d,
                BindingMode.TwoWay);

        public static readonly DirectProperty<RangeSlider, double> CustomMinValueProperty =
            AvaloniaProperty.RegisterDirect<RangeSlider, double>(
                nameof(CustomMinValue),
                o => o.CustomMinValue,
                (o, v) => o.CustomMinValue = v,
                0d,
                BindingMode.TwoWay);

        public static readonly DirectProperty<RangeSlider, double> CustomMaxValueProperty =
            AvaloniaProperty.RegisterDirect<RangeSlider, double>(
                nameof(CustomMaxValue),
                o => o.CustomMaxValue,
                (o, v) => o.CustomMaxValue = v,
                100d,
                BindingMode.TwoWay);

        public static readonly StyledProperty<bool> IsDirectionReversedProperty =
            Track.IsDirectionReversedProperty.AddOwner<RangeSlider>();

        public static readonly StyledProperty<Orientation> OrientationProperty =
            AvaloniaProperty.Register<RangeSlider, Orientation>(
                nameof(Orientation), Orientation.Horizontal);

        public static readonly StyledProperty<bool> IsSnapToTickEnabledProperty =
            AvaloniaProperty.Register<RangeSlider, bool>(nameof(IsSnapToTickEnabled));

        public static readonly StyledProperty<double> TickFrequencyProperty =
            AvaloniaProperty.Register<RangeSlider, double>(nameof(TickFrequency));

        /// <summary>
        /// The bool input picks the side that gets the negative margin. For example, true gives
        /// Thickness(0, 0, -8, 0) and false gives Thickness(-8, 0, 0, 0). ThumbOffset is a
        /// constant, so declaring it below these initializers does not matter.
        /// </summary>
        public static IValueConverter MinValueHorizontalThumbMarginConverter { get; } =
            new FuncValueConverter<bool, Thickness>(value =>
                value
                    ? new Thickness(0, 0, -ThumbOffset, 0)
                    : new Thickness(-ThumbOffset, 0, 0, 0));

        public static IValueConverter MaxValueHorizontalThumbMarginConverter { get; } =
            new FuncValueConverter<bool, Thickness>(value =>
                value
                    ? new Thickness(-ThumbOffset, 0, 0, 0)
                    : new Thickness(0, 0, -ThumbOffset, 0));

        public static IValueConverter MinValueVerticalThumbMarginConverter { get; } =
            new FuncValueConverter<bool, Thickness>(value =>
                value
                    ? new Thickness(0, 0, 0, -ThumbOffset)
                    : new Thickness(0, -ThumbOffset, 0, 0));

        public static IValueConverter MaxValueVerticalThumbMarginConverter { get; } =
            new FuncValueConverter<bool, Thickness>(value =>
                value
                    ? new Thickness(0, -ThumbOffset, 0, 0)
                    : new Thickness(0, 0, 0, -ThumbOffset));

        /// <summary>
        /// This is the overhang in device-independent units that the four margin converters apply
        /// to the thumbs.
        /// </summary>
        private const int ThumbOffset = 8;
        /// <summary>
        /// This is assigned in OnApplyTemplate and stays null until the template is applied, yet
        /// OnThumbDragDelta dereferences it.
        /// </summary>
        private DoubleTrack _track;
        private double _minValue;
        private double _maxValue;
        private double _customMinValue;
        private double _customMaxValue;

        static RangeSlider()
        {
            // These toggle the :vertical and :horizontal pseudo classes from Orientation, so
            // styles can select on them.
            PseudoClassHelper.PseudoClass<RangeSlider, Orientation>(OrientationProperty, o => o == Orientation.Vertical, ":vertical", o => o.PseudoClasses);
            PseudoClassHelper.PseudoClass<RangeSlider, Orientation>(OrientationProperty, o => o == Orientation.Horizontal, ":horizontal", o => o.PseudoClasses);
            // The handler is registered for the bubble phase, so DragDelta events raised by thumbs
            // inside the template reach this control.
            Thumb.DragDeltaEvent.AddClassHandler<RangeSlider>((x, e) => x.OnThumbDragDelta(e), RoutingStrategies.Bubble);
        }

        public RangeSlider()
        {
            // This sets the initial pseudo class state, so the default Horizontal orientation is
            // reflected before Orientation ever changes.
            PseudoClassHelper.InitPseudoClasses(this);
        }

        public Orientation Orientation
        {
            get => GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        public bool IsSnapToTickEnabled
        {
            get => GetValue(IsSnapToTickEnabledProperty);
            set => SetValue(IsSnapToTickEnabledProperty, value);
        }

        public double TickFrequency
        {
            get => GetValue(TickFrequencyProperty);
            set => SetValue(TickFrequencyProperty, value);
        }
        
        public double Minimum
        {
            get => GetValue(MinimumProperty);
            set
            {
                // The order matters: the new Minimum is stored first, then Maximum is raised if
                // needed, then both values are clamped to the new range. For example, with range
                // 0..100, setting Minimum to 150 makes Maximum 150 and forces MinValue and
                // MaxValue to 150. The custom values are left as they are until they are next set.
                value = ValidateMinimum(value);
                SetValue(MinimumProperty, value);
                Maximum = ValidateMaximum(Maximum);
                MinValue = ValidateMinValue(MinValue);
                MaxValue = ValidateMaxValue(MaxValue);
            }
        }

        public double Maximum
        {
            get => GetValue(MaximumProperty);
            set
            {
                // Maximum is never stored below Minimum. With Minimum 20, assigning 10 stores 20,
                // and MinValue and MaxValue are then clamped to 20..20.
                value = ValidateMaximum(value);
                SetValue(MaximumProperty, value);
                MinValue = ValidateMinValue(MinValue);
                MaxValue = ValidateMaxValue(MaxValue);
            }
        }

        public double MinValue
        {
            get => _minValue;
            set
            {
                // The value is clamped before SetAndRaise, which raises a change notification only
                // when the stored value actually differs. MinValue and MaxValue are each clamped
                // independently against the range.
                value = ValidateMinValue(value);
                SetAndRaise(MinValueProperty, ref _minValue, value);
            }
        }

        public double MaxValue
        {
            get => _maxValue;
            set
            {
                value = ValidateMaxValue(value);
                SetAndRaise(MaxValueProperty, ref _maxValue, value);
            }
        }

        public double CustomMinValue
        {
            get => _customMinValue;
            set
            {
                // The custom values follow the same validate-then-clamp rule as MinValue and
                // MaxValue, using the current Minimum and Maximum.
                value = ValidateCustomMinValue(value);
                SetAndRaise(CustomMinValueProperty, ref _customMinValue, value);
            }
        }

        public double CustomMaxValue
        {
            get => _customMaxValue;
            set
            {
                value = ValidateCustomMaxValue(value);
                SetAndRaise(CustomMaxValueProperty, ref _customMaxValue, value);
            }
        }

        public bool IsDirectionReversed
        {
            get => GetValue(IsDirectionReversedProperty);
            set => SetValue(IsDirectionReversedProperty, value);
        }

        protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
        {
            // NameScope.Get requires the template to contain a DoubleTrack named PART_Track.
            _track = e.NameScope.Get<DoubleTrack>("PART_Track");
        }

        private static void ValidateDouble(double value, string property)
        {
            // NaN and both infinities are rejected with an ArgumentException that names the
            // property; every finite value passes.
            if (double.IsInfinity(value) || double.IsNaN(value))
            {
                throw new ArgumentException($"{value} is not a valid value for {property}.");
            }
        }

        private double ValidateMinimum(double value)
        {
            ValidateDouble(value, nameof(Minimum));
            return value;
        }

        private double ValidateMaximum(double value)
        {
            ValidateDouble(value, nameof(Maximum));
            // Math.Max keeps the invariant Maximum >= Minimum.
            return Math.Max(value, Minimum);
        }

        private double ValidateMinValue(double value)
        {
            ValidateDouble(value, nameof(MinValue));
            // A value below Minimum becomes Minimum and a value above Maximum becomes Maximum. For
            // example, with range 0..100, -5 becomes 0 and 130 becomes 100.
            return MathUtilities.Clamp(value, Minimum, Maximum);
        }

        private double ValidateMaxValue(double value)
        {
            ValidateDouble(value, nameof(MaxValue));
            return MathUtilities.Clamp(value, Minimum, Maximum);
        }

        private double ValidateCustomMinValue(double value)
        {
            ValidateDouble(value, nameof(CustomMinValue));
            return MathUtilities.Clamp(value, Minimum, Maximum);
        }

        private double ValidateCustomMaxValue(double value)
        {
            ValidateDouble(value, nameof(CustomMaxValue));
            return MathUtilities.Clamp(value, Minimum, Maximum);
        }

        protected virtual void OnThumbDragDelta(VectorEventArgs e)
        {
            // Only drags from this control's own MinThumb or MaxThumb change a value; other
            // bubbling thumbs are ignored.
            if (e.Source is Thumb thumb)
            {
                if (_track.MinThumb == thumb)
                {
                    // The track's value is clamped to the range and snapped before assignment. The
                    // MinValue setter then validates it once more.
                    var min = _track.MinValue;
                    var value = SnapToTick(Math.Max(Minimum, Math.Min(Maximum, min)));
                    MinValue = value;
                }
                else if (_track.MaxThumb == thumb)
                {
                    var max = _track.MaxValue;
                    var value = SnapToTick(Math.Max(Minimum, Math.Min(Maximum, max)));
                    MaxValue = value;
                }
            }
        }
        
        private double SnapToTick(double value)
        {
            if (IsSnapToTickEnabled && (TickFrequency > 0.0))
            {
                // Example with Minimum 0, TickFrequency 10, Maximum 100 and value 37: Round(3.7)
                // is 4, so previousTick is 40 and nextTick is 50. The midpoint is 45, and since 37
                // is not above it the result is 40. nextTick is capped at Maximum so snapping
                // never goes past the range end.
                var previousTick = Minimum + Math.Round((value - Minimum) / TickFrequency) * TickFrequency;
                var nextTick = Math.Min(Maximum, previousTick + TickFrequency);
                value = (value > (((previousTick + nextTick) * 0.5))) ? nextTick : previousTick;
            }

            // When snapping is disabled or TickFrequency is zero or negative, the value is
            // returned unchanged.
            return value;
        }
    }
}
