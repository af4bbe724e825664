/*
 * Extends the three-thumb track with a custom range shown by two more thumbs. The custom values
 * are direct properties that affect arrange, so each change moves its thumb. Assigning a custom
 * thumb calls ThumbChanged with that thumb's drag handler. The handler turns the drag into a new
 * value through the base GetValue, passing Minimum and Maximum. GetThumbs adds the custom thumbs
 * to the base list.
 */
using Avalonia;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using System.Collections.Generic;

namespace Pelberia.Controls
{
    /// <summary>
    /// The track of <see cref="TripleSliderEx"/>: a <see cref="TripleTrack"/> with a second pair of
    /// thumbs for the custom range (CustomMinValue, CustomMaxValue), laid out and dragged as the
    /// other three.
    /// </summary>
    public class TripleTrackEx : TripleTrack
    {
        /// <summary>
        /// Two-way by default, so a bound source receives the values written by dragging.
        /// </summary>
        public static readonly DirectProperty<TripleTrackEx, double> CustomMinValueProperty =
            AvaloniaProperty.RegisterDirect<TripleTrackEx, double>(
                nameof(CustomMinValue), c => c.CustomMinValue, (c, v) => c.CustomMinValue = v, 0d, BindingMode.TwoWay);

        public static readonly DirectProperty<TripleTrackEx, double> CustomMaxValueProperty =
            AvaloniaProperty.RegisterDirect<TripleTrackEx, double>(
                nameof(CustomMaxValue), c => c.CustomMaxValue, (c, v) => c.CustomMaxValue = v, 100d, BindingMode.TwoWay);

        /// <summary>
        /// Set like the base thumbs; a null thumb is left out of GetThumbs.
        /// </summary>
        public static readonly StyledProperty<Thumb> CustomMinThumbProperty =
            AvaloniaProperty.Register<TripleTrackEx, Thumb>(nameof(CustomMinThumb));

        public static readonly StyledProperty<Thumb> CustomMaxThumbProperty =
            AvaloniaProperty.Register<TripleTrackEx, Thumb>(nameof(CustomMaxThumb));

        /// <summary>
        /// The backing fields start at 0 and 100, matching the registered defaults.
        /// </summary>
        private double _customMinValue;
        public double CustomMinValue
        {
            get => _customMinValue;
            // No clamping or ordering against the other values happens here; SetAndRaise notifies
            // only on an actual change.
            set => SetAndRaise(CustomMinValueProperty, ref _customMinValue, value);
        }

        private double _customMaxValue = 100;
        public double CustomMaxValue
        {
            get => _customMaxValue;
            set => SetAndRaise(CustomMaxValueProperty, ref _customMaxValue, value);
        }

        public Thumb CustomMinThumb
        {
            get => GetValue(CustomMinThumbProperty);
            set => SetValue(CustomMinThumbProperty, value);
        }

        public Thumb CustomMaxThumb
        {
            get => GetValue(CustomMaxThumbProperty);
            set => SetValue(CustomMaxThumbProperty, value);
        }

        static TripleTrackEx()
        {
            // Each new thumb is passed to ThumbChanged together with the drag handler for that
            // thumb.
            CustomMinThumbProperty.Changed.AddClassHandler<TripleTrackEx>((x, e) => x.ThumbChanged(e, x.CustomMinThumbDragged));
            CustomMaxThumbProperty.Changed.AddClassHandler<TripleTrackEx>((x, e) => x.ThumbChanged(e, x.CustomMaxThumbDragged));
            // A change to either custom value re-runs arrange, which moves the matching thumb.
            AffectsArrange<TripleTrackEx>(CustomMinValueProperty, CustomMaxValueProperty);
        }

        protected override List<Thumb> GetThumbs()
        {
            var thumbs = base.GetThumbs();
            if (CustomMinThumb != null)
            {
                thumbs.Add(CustomMinThumb);
            }
            if (CustomMaxThumb != null)
            {
                thumbs.Add(CustomMaxThumb);
            }
            return thumbs;
        }

        /// <summary>
        /// The base arrange places the three standard thumbs first; the base overload then places
        /// each custom thumb at its value, and finalSize is returned whatever the base returns.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            base.ArrangeOverride(finalSize);
            ArrangeOverride(CustomMinThumb, CustomMinValue, finalSize);
            ArrangeOverride(CustomMaxThumb, CustomMaxValue, finalSize);
            return finalSize;
        }

        /// <summary>
        /// The current value and the track range go to the base GetValue; the result re-runs
        /// arrange through AffectsArrange.
        /// </summary>
        private void CustomMinThumbDragged(object sender, VectorEventArgs e)
        {
            CustomMinValue = GetValue(e, CustomMinThumb, CustomMinValue, Minimum, Maximum);
        }

        private void CustomMaxThumbDragged(object sender, VectorEventArgs e)
        {
            CustomMaxValue = GetValue(e, CustomMaxThumb, CustomMaxValue, Minimum, Maximum);
        }
    }
}
