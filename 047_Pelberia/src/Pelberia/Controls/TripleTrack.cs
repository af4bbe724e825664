/*
 * Lays out up to three Thumb controls along one axis, placing each by its own value (MinValue,
 * Value, MaxValue) within the Minimum..Maximum range, and turns drags of those thumbs back into
 * value changes. Assigning a thumb property adds that thumb as a logical and visual child and
 * subscribes to its DragDelta. Measuring uses only the thumbs' cross-axis size. Arranging sizes
 * each thumb by ViewportSize and offsets it by where its value sits in the range. A drag converts
 * the pixel delta to range units over the same track-minus-thumb span, clamps it and writes the
 * value, and that change triggers a new arrange pass.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Controls
{
    /// <summary>
    /// Track control with three thumbs.
    /// it is a template of <see cref="Avalonia.Controls.Primitives.ScrollBar"/>.
    /// </summary>
    ///
    /// <remarks>
    /// https://doc.qt.io/qt-5/qslider.html
    /// https://github.com/qtproject/qt-animation-testing/blob/11e0138e8abbeca44ad7f9ffa0390d03452b21ce/qtbase/src/widgets/widgets/qabstractslider.cpp
    /// https://codereview.qt-project.org/c/qt/qtbase/+/244075/4/src/widgets/widgets/qslider.cpp
    /// https://codereview.qt-project.org/c/qt/qtbase/+/244075/4/src/widgets/widgets/qslider.h
    /// </remarks>
    public class TripleTrack : Control
    {
        /// <summary>
        /// Minimum and Maximum are shared with RangeBase and default to 0 and 100 with one-way
        /// binding; they bound every thumb's value both in layout and while dragging.
        /// </summary>
        public static readonly StyledProperty<double> MinimumProperty =
            RangeBase.MinimumProperty.AddOwner<TripleTrack>(
                new StyledPropertyMetadata<double>(0d, BindingMode.OneWay));

        public static readonly StyledProperty<double> MaximumProperty =
            RangeBase.MaximumProperty.AddOwner<TripleTrack>(
                new StyledPropertyMetadata<double>(100d, BindingMode.OneWay));

        /// <summary>
        /// The three thumb values are direct properties that bind two-way by default, so values
        /// written back by drags reach bound sources.
        /// </summary>
        public static readonly DirectProperty<TripleTrack, double> MinValueProperty =
            AvaloniaProperty.RegisterDirect<TripleTrack, double>(
                nameof(MinValue),
                c => c.MinValue,
                (c, v) => c.MinValue = v,
                0d,
                BindingMode.TwoWay);

        public static readonly DirectProperty<TripleTrack, double> ValueProperty =
            AvaloniaProperty.RegisterDirect<TripleTrack, double>(
                nameof(Value),
                c => c.Value,
                (c, v) => c.Value = v,
                50d,
                BindingMode.TwoWay);

        public static readonly DirectProperty<TripleTrack, double> MaxValueProperty =
            AvaloniaProperty.RegisterDirect<TripleTrack, double>(
                nameof(MaxValue),
                c => c.MaxValue,
                (c, v) => c.MaxValue = v,
                100d,
                BindingMode.TwoWay);

        public static readonly StyledProperty<double> ViewportSizeProperty =
            ScrollBar.ViewportSizeProperty.AddOwner<TripleTrack>();

        public static readonly StyledProperty<Orientation> OrientationProperty =
            ScrollBar.OrientationProperty.AddOwner<TripleTrack>();

        /// <summary>
        /// Each thumb slot is a styled property; assigning a Thumb here makes it a child of the
        /// track through the class handlers registered in the static constructor.
        /// </summary>
        public static readonly StyledProperty<Thumb> MinThumbProperty =
            AvaloniaProperty.Register<TripleTrack, Thumb>(nameof(MinThumb));

        public static readonly StyledProperty<Thumb> ValueThumbProperty =
            AvaloniaProperty.Register<TripleTrack, Thumb>(nameof(ValueThumb));

        public static readonly StyledProperty<Thumb> MaxThumbProperty =
            AvaloniaProperty.Register<TripleTrack, Thumb>(nameof(MaxThumb));

        /// <summary>
        /// Minimum value of the <see cref="TripleTrack"/>'s effective range.
        /// </summary>
        public double Minimum
        {
            get => GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        /// <summary>
        /// Maximum value of the <see cref="TripleTrack"/>'s effective range.
        /// </summary>
        public double Maximum
        {
            get => GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        private double _minValue;
        public double MinValue
        {
            get
            {
                return _minValue;
            }
            set
            {
                SetAndRaise(MinValueProperty, ref _minValue, value);
            }
        }

        /// <summary>
        /// Starts at 50 to match the default registered on ValueProperty, as _maxValue matches its
        /// default of 100.
        /// </summary>
        private double _value = 50;
        public double Value
        {
            get
            {
                return _value;
            }
            set
            {
                SetAndRaise(ValueProperty, ref _value, value);
            }
        }

        private double _maxValue = 100;
        public double MaxValue
        {
            get
            {
                return _maxValue;
            }
            set
            {
                SetAndRaise(MaxValueProperty, ref _maxValue, value);
            }
        }

        /// <summary>
        /// Size of the viewport relative to the size of <see cref="Minimum"/>/<see cref="Maximum"/>.
        /// </summary>
        public double ViewportSize
        {
            get { return GetValue(ViewportSizeProperty); }
            set { SetValue(ViewportSizeProperty, value); }
        }

        public Orientation Orientation
        {
            get { return GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public Thumb MinThumb
        {
            get { return GetValue(MinThumbProperty); }
            set { SetValue(MinThumbProperty, value); }
        }

        public Thumb ValueThumb
        {
            get { return GetValue(ValueThumbProperty); }
            set { SetValue(ValueThumbProperty, value); }
        }

        public Thumb MaxThumb
        {
            get { return GetValue(MaxThumbProperty); }
            set { SetValue(MaxThumbProperty, value); }
        }

        /// <summary>
        /// A change to any thumb slot re-parents the thumb and rewires its drag handler. A change
        /// to the range, the values, the viewport size or the orientation only triggers a new
        /// arrange pass.
        /// </summary>
        static TripleTrack()
        {
            MinThumbProperty.Changed.AddClassHandler<TripleTrack>(
                (x, e) => x.MinThumbChanged(e));
            ValueThumbProperty.Changed.AddClassHandler<TripleTrack>(
                (x, e) => x.ValueThumbChanged(e));
            MaxThumbProperty.Changed.AddClassHandler<TripleTrack>(
                (x, e) => x.MaxThumbChanged(e));
            AffectsArrange<TripleTrack>(
                MinimumProperty,
                MaximumProperty,
                MinValueProperty,
                ValueProperty,
                MaxValueProperty,
                ViewportSizeProperty,
                OrientationProperty);
        }

        /// <summary>
        /// Reports only the thumb's cross-axis extent and zero along the track, so the control
        /// claims no length of its own in the orientation direction.
        /// </summary>
        private Size MeasureOverride(Thumb thumb, Size availableSize)
        {
            thumb.Measure(availableSize);
            if (Orientation == Orientation.Horizontal)
                return new Size(0, thumb.DesiredSize.Height);
            else
                return new Size(thumb.DesiredSize.Width, 0);
        }

        /// <summary>
        /// Returns the assigned thumbs in Min, Value, Max order and skips unset slots; derived
        /// classes can override it to change which thumbs are measured.
        /// </summary>
        protected virtual List<Thumb> GetThumbs()
        {
            var thumbs = new List<Thumb>();
            if (MinThumb != null)
            {
                thumbs.Add(MinThumb);
            }
            if (ValueThumb != null)
            {
                thumbs.Add(ValueThumb);
            }
            if (MaxThumb != null)
            {
                thumbs.Add(MaxThumb);
            }
            return thumbs;
        }

        /// <summary>
        /// With no thumbs assigned, defers to the base measure. Otherwise it takes the largest
        /// width and height over the per-thumb sizes; for example, horizontal thumbs 12, 16 and 14
        /// high give a desired size of 0 by 16.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            var thumbs = GetThumbs();
            if (!thumbs.Any())
                return base.MeasureOverride(availableSize);

            var sizes = thumbs.Select(b => MeasureOverride(b, availableSize));
            var size = new Size(
                sizes.Max(b => b.Width),
                sizes.Max(b => b.Height)
                );
            return size;
        }

        protected void ArrangeOverride(Thumb thumb, double value, Size finalSize)
        {
            if (thumb == null)
                return;

            // sz is the thumb's share of the track length, and offsetRaio is how far the value
            // lies through the range, from 0 to 1.
            var length = Maximum - Minimum;
            var sz = ViewportSize / length;
            var offsetRaio = (value - Minimum) / length;
            // When Maximum equals Minimum the ratio is NaN or infinite, so the thumb is placed at
            // the start and stretched over the full track. A non-finite viewport share on its own
            // collapses the thumb to its minimum size.
            if (double.IsNaN(offsetRaio) || double.IsInfinity(offsetRaio))
            {
                offsetRaio = 0;
                sz = 1;
            }
            else if (double.IsNaN(sz) || double.IsInfinity(sz))
            {
                sz = 0;
            }

            if (Orientation == Orientation.Horizontal)
            {
                // Example: width 200, range 0..100, ViewportSize 20 and value 50 give sz 0.2 and
                // width 40, unless MinWidth is larger. Then x = (200 - 40) * 0.5 = 80, so the
                // thumb travels only over the length it does not cover itself.
                var width = Math.Max(finalSize.Width * sz, thumb.MinWidth);
                var x = (finalSize.Width - width) * offsetRaio;
                thumb.Arrange(new Rect(x, 0, width, finalSize.Height));
            }
            else
            {
                var height = Math.Max(finalSize.Height * sz, thumb.MinHeight);
                var y = (finalSize.Height - height) * offsetRaio;
                thumb.Arrange(new Rect(0, y, finalSize.Width, height));
            }
        }

        /// <summary>
        /// Each thumb is placed independently from its own value, so thumbs can overlap, and the
        /// whole final size is always claimed.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            ArrangeOverride(MinThumb, MinValue, finalSize);
            ArrangeOverride(ValueThumb, Value, finalSize);
            ArrangeOverride(MaxThumb, MaxValue, finalSize);
            return finalSize;
        }

        #region Thumb
        private void ValueThumbChanged(AvaloniaPropertyChangedEventArgs e)
        {
            ThumbChanged(e, ValueThumbDragged);
        }

        private void MinThumbChanged(AvaloniaPropertyChangedEventArgs e)
        {
            ThumbChanged(e, MinThumbDragged);
        }

        private void MaxThumbChanged(AvaloniaPropertyChangedEventArgs e)
        {
            ThumbChanged(e, MaxThumbDragged);
        }

        /// <summary>
        /// Unhooks the handler and removes the old thumb from both trees before attaching the new
        /// one, so a replaced thumb is no longer rendered and no longer writes its value.
        /// </summary>
        protected void ThumbChanged(AvaloniaPropertyChangedEventArgs e, EventHandler<VectorEventArgs> handler)
        {
            var old = (Thumb)e.OldValue;
            var value = (Thumb)e.NewValue;
            if (old != null)
            {
                old.DragDelta -= handler;
                LogicalChildren.Remove(old);
                VisualChildren.Remove(old);
            }
            if (value != null)
            {
                LogicalChildren.Add(value);
                VisualChildren.Add(value);
                value.DragDelta += handler;
            }
        }

        /// <summary>
        /// Each drag handler passes the thumb's pixel delta through GetValue and writes the result
        /// through the property setter. When the value changes, the setter raises the change and
        /// AffectsArrange repositions the thumb.
        /// </summary>
        private void ValueThumbDragged(object sender, VectorEventArgs e)
        {
            Value = GetValue(e, ValueThumb, Value, Minimum, Maximum);
        }

        private void MinThumbDragged(object sender, VectorEventArgs e)
        {
            MinValue = GetValue(e, MinThumb, MinValue, Minimum, Maximum);
        }

        private void MaxThumbDragged(object sender, VectorEventArgs e)
        {
            MaxValue = GetValue(e, MaxThumb, MaxValue, Minimum, Maximum);
        }

        /// <summary>
        /// Adds the drag distance, converted to range units, to the current value and clamps the
        /// result to minValue..maxValue.
        /// </summary>
        protected double GetValue(VectorEventArgs e, Thumb thumb, double value, double minValue, double maxValue)
        {
            // The drag handlers pass the whole Minimum..Maximum range as the bounds, so the three
            // values are not kept in order relative to one another. For example, value 40 with an
            // offset of 70 in 0..100 gives 110, which is clamped to 100.
            var offset = GetOffset(e, thumb);

            // A non-finite offset, which comes from a thumb as large as the track or an empty
            // range, leaves the value unchanged.
            if (double.IsNaN(offset) || double.IsInfinity(offset))
                return value;

            value += offset;
            value = Math.Max(value, minValue);
            value = Math.Min(value, maxValue);

            return value;
        }

        /// <summary>
        /// Converts a drag in pixels to range units by dividing by pixels per unit, measured over
        /// the free travel of track minus thumb, the same span ArrangeOverride uses. For example, a
        /// 200-pixel track, a 40-pixel thumb and a range of 100 give 1.6 pixels per unit, so a
        /// 16-pixel drag moves the value by 10. The vertical branch multiplies by the inverse
        /// ratio, which gives the same result.
        /// </summary>
        private double GetOffset(VectorEventArgs e, Thumb thumb)
        {
            var length = Maximum - Minimum;
            if (Orientation == Orientation.Horizontal)
            {
                return e.Vector.X / ((Bounds.Size.Width - thumb.Bounds.Size.Width) / length);
            }
            else
            {
                return e.Vector.Y * (length / (Bounds.Size.Height - thumb.Bounds.Size.Height));
            }
        }
        #endregion
    }
}
