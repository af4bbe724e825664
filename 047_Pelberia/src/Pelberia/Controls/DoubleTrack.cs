/*
 * Lays out two thumbs on one track so they mark the low and high ends of a sub-range between
 * Minimum and Maximum. Measuring only sizes the thumbs across the track. Arranging turns MinValue
 * and MaxValue into offsets along the track. Setting MinThumb or MaxThumb adds that thumb as a
 * child and hooks its DragDelta. Each drag converts the pointer movement back into value units and
 * clamps the result, so MinValue stays between Minimum and MaxValue and MaxValue stays between
 * MinValue and Maximum.
 */
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.LogicalTree;

namespace Pelberia.Controls
{
    public class DoubleTrack : Control
    {
        /// <summary>
        /// Shares the range-minimum property with a default of 0 that binds one way unless told
        /// otherwise; Maximum below does the same with a default of 100.
        /// </summary>
        public static readonly StyledProperty<double> MinimumProperty =
            RangeBase.MinimumProperty.AddOwner<DoubleTrack>(new StyledPropertyMetadata<double>(0, BindingMode.OneWay));

        public double Minimum
        {
            get => GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public static readonly StyledProperty<double> MaximumProperty =
            RangeBase.MaximumProperty.AddOwner<DoubleTrack>(new StyledPropertyMetadata<double>(100, BindingMode.OneWay));

        public double Maximum
        {
            get => GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        private double _minValue = 0;
        /// <summary>
        /// Backed by a plain field, not the styled value store; binds two way by default so drags
        /// flow back to the bound source.
        /// </summary>
        public static readonly DirectProperty<DoubleTrack, double> MinValueProperty =
            RangeSlider.MinValueProperty.AddOwner<DoubleTrack>(
                c => c.MinValue,
                (c, v) => c.MinValue = v,
                0,
                BindingMode.TwoWay);

        public double MinValue
        {
            get
            {
                return _minValue;
            }
            set
            {
                // SetAndRaise raises the change notification, and through AffectsArrange a
                // re-arrange, only when the new value differs from the stored one.
                SetAndRaise(MinValueProperty, ref _minValue, value);
            }
        }

        private double _maxValue = 100;
        public static readonly DirectProperty<DoubleTrack, double> MaxValueProperty =
            RangeSlider.MaxValueProperty.AddOwner<DoubleTrack>(
                c => c.MaxValue,
                (c, v) => c.MaxValue = v,
                100,
                BindingMode.TwoWay);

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

        public static readonly StyledProperty<bool> IsDirectionReversedProperty =
            Track.IsDirectionReversedProperty.AddOwner<DoubleTrack>();

        public bool IsDirectionReversed
        {
            get => GetValue(IsDirectionReversedProperty);
            set => SetValue(IsDirectionReversedProperty, value);
        }

        public static readonly StyledProperty<double> ViewportSizeProperty =
            ScrollBar.ViewportSizeProperty.AddOwner<DoubleTrack>();

        public double ViewportSize
        {
            get => GetValue(ViewportSizeProperty);
            set => SetValue(ViewportSizeProperty, value);
        }

        public static readonly StyledProperty<Orientation> OrientationProperty =
            ScrollBar.OrientationProperty.AddOwner<DoubleTrack>();

        public Orientation Orientation
        {
            get => GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        public static readonly StyledProperty<Thumb?> MinThumbProperty =
            AvaloniaProperty.Register<DoubleTrack, Thumb?>(nameof(MinThumb));

        public Thumb? MinThumb
        {
            get => GetValue(MinThumbProperty);
            set => SetValue(MinThumbProperty, value);
        }

        public static readonly StyledProperty<Thumb?> MaxThumbProperty =
            AvaloniaProperty.Register<DoubleTrack, Thumb?>(nameof(MaxThumb));

        public Thumb? MaxThumb
        {
            get => GetValue(MaxThumbProperty);
            set => SetValue(MaxThumbProperty, value);
        }

        static DoubleTrack()
        {
            // Class handlers send each swap of a thumb into ThumbChanged, which moves the children
            // and the drag handler from the old thumb to the new one.
            MinThumbProperty.Changed.AddClassHandler<DoubleTrack>((x, e) => x.MinThumbChanged(e));
            MaxThumbProperty.Changed.AddClassHandler<DoubleTrack>((x, e) => x.MaxThumbChanged(e));
            // Each of these values changes where the thumbs sit or how long they are, so a change
            // triggers a new arrange but not a new measure.
            AffectsArrange<DoubleTrack>(
                ViewportSizeProperty,
                MinimumProperty,
                MaximumProperty,
                MinValueProperty,
                MaxValueProperty,
                OrientationProperty,
                IsDirectionReversedProperty);
        }

        /// <summary>
        /// Measures one thumb but reports only its size across the track, with zero along it, so
        /// the track itself asks for no length and takes whatever length its parent gives.
        /// </summary>
        private Size MeasureOverride(Thumb thumb, Size availableSize)
        {
            thumb.Measure(availableSize);

            if (Orientation == Orientation.Horizontal)
            {
                return new Size(0, thumb.DesiredSize.Height);
            }
            else
            {
                return new Size(thumb.DesiredSize.Width, 0);
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            var minThumb = MinThumb;
            var maxThumb = MaxThumb;

            if (minThumb != null)
            {
                if (maxThumb != null)
                {
                    // With both thumbs present, each dimension is the larger of the two, so the
                    // taller (or wider) thumb sets the track's thickness.
                    var minSize = MeasureOverride(minThumb, availableSize);
                    var maxSize = MeasureOverride(maxThumb, availableSize);
                    return new Size(
                        System.Math.Max(minSize.Width, maxSize.Width), 
                        System.Math.Max(minSize.Height, maxSize.Height));
                } 
                else
                {
                    return MeasureOverride(minThumb, availableSize);
                }
            }
            else
            {
                if (maxThumb != null)
                {
                    return MeasureOverride(maxThumb, availableSize);
                }
                else
                {
                    return base.MeasureOverride(availableSize);
                }
            }        
        }

        /// <summary>
        /// Places one thumb: the thumb's length is ViewportSize as a share of the range, and its
        /// offset is the value's share of the range applied to the space left after the thumb.
        /// </summary>
        private void ArrangeOverride(Thumb thumb, double value, Size finalSize)
        {
            if (thumb == null)
                return;

            var range = Maximum - Minimum;
            var extentRatio = ViewportSize / range;
            var offsetRatio = (value - Minimum) / range;

            // A zero range gives a NaN or infinite offset ratio; the thumb then sits at the start
            // and fills the whole track. If only the extent ratio is bad, for example from a NaN
            // ViewportSize, the thumb shrinks to its minimum length.
            if (double.IsNaN(offsetRatio) || double.IsInfinity(offsetRatio))
            {
                offsetRatio = 0.0;
                extentRatio = 1.0;
            }
            else if (double.IsNaN(extentRatio) || double.IsInfinity(extentRatio))
            {
                extentRatio = 0.0;
            }

            if (IsDirectionReversed)
            {
                // Reversal mirrors the offset only, so Maximum is at the left or top end.
                offsetRatio = 1.0 - offsetRatio;
            }

            if (Orientation == Orientation.Horizontal)
            {
                // Example: Minimum 0, Maximum 100, value 25, ViewportSize 0, track 200 wide, thumb
                // MinWidth 10 gives a width of 10 and an offset of 190 × 0.25 = 47.5, or 142.5 if
                // reversed.
                var thumbWidth = System.Math.Max(finalSize.Width * extentRatio, thumb.MinWidth);
                var thumbOffset = (finalSize.Width - thumbWidth) * offsetRatio;
                thumb.Arrange(new Rect(thumbOffset, 0, thumbWidth, finalSize.Height));
            }
            else
            {
                var thumbHeight = System.Math.Max(finalSize.Height * extentRatio, thumb.MinHeight);
                var thumbOffset = (finalSize.Height - thumbHeight) * offsetRatio;
                thumb.Arrange(new Rect(0, thumbOffset, finalSize.Width, thumbHeight));
            }
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Both thumbs are placed independently over the full track, so they may overlap when
            // MinValue equals MaxValue.
            ArrangeOverride(MinThumb, MinValue, finalSize);
            ArrangeOverride(MaxThumb, MaxValue, finalSize);

            return finalSize;
        }

        private void MinThumbChanged(AvaloniaPropertyChangedEventArgs e)
        {
            // Only the handler differs between the two thumbs; the same method wires both.
            ThumbChanged(e, MinThumbDragged);
        }

        private void MaxThumbChanged(AvaloniaPropertyChangedEventArgs e)
        {
            ThumbChanged(e, MaxThumbDragged);
        }

        private void ThumbChanged(AvaloniaPropertyChangedEventArgs e, System.EventHandler<VectorEventArgs> handler)
        {
            var oldValue = (Thumb?)e.OldValue;
            var newValue = (Thumb?)e.NewValue;
            if (oldValue != null)
            {
                // The handler is removed from the outgoing thumb so a thumb that is replaced no
                // longer moves this track's values.
                oldValue.DragDelta -= handler;
                LogicalChildren.Remove(oldValue);
                VisualChildren.Remove(oldValue);
            }
            if (newValue != null)
            {
                // A thumb must be a logical and visual child to be styled, rendered and
                // hit-tested; the drag handler is attached last.
                LogicalChildren.Add(newValue);
                VisualChildren.Add(newValue);
                newValue.DragDelta += handler;
            }
        }

        /// <summary>
        /// Converts a drag distance in pixels to value units using the pixels per unit of free
        /// track length. Example: track 200, thumb 10, range 100 means a 19 px drag is 19 / (190 /
        /// 100) = 10 units, or −10 when reversed. When the thumb fills the track, the result is
        /// infinite or NaN.
        /// </summary>
        private double GetOffset(VectorEventArgs e, Thumb thumb)
        {
            var multiplier = IsDirectionReversed ? -1 : 1;
            var range = Maximum - Minimum;

            if (Orientation == Orientation.Horizontal)
            {
                // Dividing by pixels per unit here equals multiplying by units per pixel in the
                // vertical branch.
                return multiplier * e.Vector.X /
                    ((Bounds.Size.Width - thumb.Bounds.Size.Width) / range);
            }
            else
            {
                return multiplier * e.Vector.Y *
                    (range / (Bounds.Size.Height - thumb.Bounds.Size.Height));
            }
        }

        /// <summary>
        /// Starts from the current MinValue and adds the converted drag delta, because DragDelta
        /// reports movement since the last event and not a total.
        /// </summary>
        private void MinThumbDragged(object? sender, VectorEventArgs e)
        {
            var newValue = MinValue;
            var offset = GetOffset(e, MinThumb!);

            // Infinite or NaN offsets, from a zero-length free track or a bad range, are dropped
            // and leave the value unchanged.
            if (!double.IsNaN(offset) && !double.IsInfinity(offset))
            {
                newValue += offset;
                newValue = System.Math.Max(newValue, Minimum);
                // Clamping to MaxValue, not Maximum, keeps the low thumb from passing the high
                // thumb.
                newValue = System.Math.Min(newValue, MaxValue);

                MinValue = newValue;
            }
        }

        private void MaxThumbDragged(object? sender, VectorEventArgs e)
        {
            var newValue = MaxValue;
            var offset = GetOffset(e, MaxThumb!);

            if (!double.IsNaN(offset) && !double.IsInfinity(offset))
            {
                newValue += offset;
                // The low bound is MinValue, so the high thumb stops at the low thumb rather than
                // at Minimum.
                newValue = System.Math.Max(newValue, MinValue);
                newValue = System.Math.Min(newValue, Maximum);

                MaxValue = newValue;
            }
        }
    }
}
