/*
 * Places a list item on its parent canvas so that its centre sits at Position, which is resolved
 * against the parent's current size. The placement is recomputed when the item's own bounds
 * change, when its parent's bounds change and when Position changes. While the item is in the
 * tree, it keeps one subscription to its current parent's bounds.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.LogicalTree;
using Avalonia.PropertyStore;

namespace Pelberia.Controls
{
    public class PositionListBoxItem : ListBoxItem
    {
        public static readonly StyledProperty<RelativePoint> PositionProperty =
            AvaloniaProperty.Register<PositionListBoxItem, RelativePoint>(nameof(Position));

        public RelativePoint Position
        {
            get => GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        public static readonly StyledProperty<Size> ItemSizeProperty =
            AvaloniaProperty.Register<PositionListBoxItem, Size>(nameof(ItemSize));

        public Size ItemSize
        {
            get => GetValue(ItemSizeProperty);
            set => SetValue(ItemSizeProperty, value);
        }

        private IDisposable? _parentBoundsSubscription;

        public PositionListBoxItem()
        {
            this.GetObservable(BoundsProperty).Subscribe(_ => OnPositionChanged());
            // Each parent change first drops the subscription to the previous parent, so only the
            // current parent's resizing repositions the item.
            this.GetObservable(ParentProperty).Subscribe(_ =>
            {
                _parentBoundsSubscription?.Dispose();
                if (Parent != null)
                {
                    _parentBoundsSubscription = Parent.GetObservable(BoundsProperty).Subscribe(__ => OnPositionChanged());
                }
            });
        }

        public static readonly StyledProperty<bool> IsHighlightedProperty =
            AvaloniaProperty.Register<PositionListBoxItem, bool>(nameof(IsHighlighted));
        
        static PositionListBoxItem()
        {
            // Links IsHighlighted to the ':highlighted' pseudo-class so styles can target
            // highlighted items.
            PseudoClassHelper.PseudoClass<PositionListBoxItem>(IsHighlightedProperty, ":highlighted", o => o.PseudoClasses);

            PositionProperty.Changed.AddClassHandlerForPropertyValue<PositionListBoxItem>(s => s.OnPositionChanged);
        }

        protected virtual void OnPositionChanged()
        {
            // Skipped before the first layout, while Bounds is still empty, because the item's
            // size is not yet known.
            if (Parent == null || Bounds == default) return;

            // A non-default ItemSize is used to centre the item in place of its measured size.
            var size = ItemSize == default ? Bounds.Size : ItemSize;
            // Transform relative coordinates into pixels
            var position = Position.ToPixels((Parent as Visual)!.Bounds.Size);

            // Example: parent 400×200, Position (50%, 50%), size 20×10 gives a centre of (200,
            // 100), Top 95 and Left 190.
            Canvas.SetTop(this, position.Y - size.Height / 2);
            Canvas.SetLeft(this, position.X - size.Width / 2);
        }

        public bool IsHighlighted
        {
            get => GetValue(IsHighlightedProperty);
            set => SetValue(IsHighlightedProperty, value);
        }

        protected override void OnDetachedFromLogicalTree(LogicalTreeAttachmentEventArgs e)
        {
            base.OnDetachedFromLogicalTree(e);

            // Stops parent-bounds updates once the item leaves the tree; the subscription to its
            // own Bounds is not disposed here.
            _parentBoundsSubscription?.Dispose();
        }
    }
}
