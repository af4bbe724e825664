/*
 * Presents a row's scrolling cells as a clipped viewport that shifts its content left by the
 * horizontal scroll offset. Measure lets the content take its full width and then limits the
 * reported size to the available space. Arrange places the child at -Offset.X with at least its
 * desired width. Setting Offset, as DataGridRow.UpdateScrollInfo does, re-arranges the presenter
 * because the property is registered with AffectsArrange.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.LogicalTree;
using System;

namespace Pelberia.Controls
{
    /// <summary>
    /// Scroll content presenter for DataGrid row.
    /// </summary>
    public class DataGridRowScrollContentPresenter : ContentPresenter
    {
        /// <summary>
        /// Defines the <see cref="OffsetProperty"/> property.
        /// </summary>
        public static readonly StyledProperty<Vector> OffsetProperty =
            ScrollViewer.OffsetProperty.AddOwner<DataGridRowScrollContentPresenter>();

        /// <summary>
        /// Gets or sets the offset of the scrollable area content.
        /// </summary>
        public Vector Offset
        {
            get => GetValue(OffsetProperty);
            set => SetValue(OffsetProperty, value);
        }

        internal void UpdateScrollInfo(Vector offset, Size viewPort)
        {
            // Only the offset is stored; the viewport size is not used.
            Offset = offset;
        }

        static DataGridRowScrollContentPresenter()
        {
            // Clipping is on by default so content that is shifted left or wider than the row is
            // not drawn outside it.
            ClipToBoundsProperty.OverrideDefaultValue<DataGridRowScrollContentPresenter>(true);
            ChildProperty
                .Changed
                .AddClassHandler<DataGridRowScrollContentPresenter>(
                    (x, e) => x.ChildChanged());
            AffectsArrange<DataGridRowScrollContentPresenter>(OffsetProperty);
        }

        private void ChildChanged()
        {
            // The child is added to the logical children only when it has no logical parent yet,
            // so a child owned elsewhere is not re-parented.
            if (Child != null && ((ILogical)Child).LogicalParent == null)
            {
                LogicalChildren.Add(Child);
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // Infinite width lets the cells report their full width, and Constrain caps the
            // result. Example: content of 800 in 500 available reports 500.
            return base.MeasureOverride(availableSize.WithWidth(double.PositiveInfinity)).Constrain(availableSize);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var child = Child;
            // Example: with Offset.X 120, a desired width of 800 and a final width of 500, the
            // child is placed at x = -120 with width 800, so its span from 120 to 620 is visible.
            child
                .Arrange(
                    new Rect(
                        new Point(-Offset.X, 0.0),
                        finalSize.WithWidth(Math.Max(finalSize.Width, child.DesiredSize.Width))));
            return finalSize;
        }
    }
}
