/*
 * Base for containers that own a lockable list of child views. Children are kept ordered by ZIndex
 * as they are added and are laid out inside the container's frame after its own layout. They are
 * disposed when removed, when the list is cleared and when the container is disposed. A private
 * comparer keeps equal-ZIndex children in their current order when the list is re-sorted.
 * Rendering waits briefly on the Suspended handle and skips the frame if that wait fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;

namespace Pelberia.Client.Skia.Layout
{
    public abstract class Container : BaseContainer
    {
        private readonly ZIndexStableComparer _comparer;
        private readonly ConcurrentList<View> _children;

        protected abstract void LayoutChildren(SKRect available);

        public override IEnumerable<View> Children => _children;

        protected virtual bool UseZIndex => true;

        protected Container()
        {
            _children = new ConcurrentList<View>();
            _comparer = new ZIndexStableComparer(_children);
        }

        public virtual void AddView(View subview)
        {
            subview.Parent = this;
            // Applies the same layer floor that the RenderLayerType setter gives to existing
            // children.
            subview.RenderLayerType = (RenderLayerType)Math.Max((int)subview.RenderLayerType, (int)RenderLayerType);

            if (UseZIndex)
            {
                // Find insertion point to maintain sorted order
                using (_children.EnterLock(true))
                {
                    // Inserts after the last child whose ZIndex is at most the new one, so equal
                    // values keep insertion order. For example, ZIndexes [0,1,1,3] plus a new 1
                    // give insert index 3, and a view below every child goes to index 0.
                    var insertIndex = _children
                        .LastOrDefault(c => c.ZIndex <= subview.ZIndex) is { } lastBelow
                        ? _children.IndexOf(lastBelow) + 1
                        : 0;
                    _children.Insert(insertIndex, subview);
                }
            }
            else
            {
                _children.Add(subview);
            }
        }

        public virtual void RemoveView(View subview)
        {
            _children.Remove(subview);
            subview.Parent = null;
            // The container owns its children, so removing a view also disposes it.
            subview.Dispose();
            Invalidate();
        }

        public override void Layout(SKRect available)
        {
            base.Layout(available);
            // Children are laid out within the frame that the base layout just computed, so this
            // must follow the base call.
            LayoutChildren(LayoutFrame);
        }

        public override void Render(SKCanvas canvas, SKImageInfo info, RenderLayerType layerType)
        {
            // Waits up to 500 ms. If the wait fails, neither the container nor its children are
            // drawn on this call.
            if (!Suspended.WaitOne(500))
            {
                return;
            }

            base.Render(canvas, info, layerType);
        }

        protected override void InvalidateLayoutInternal()
        {
            using var _ = _children.EnterLock(false);
            foreach (var child in _children)
            {
                child.NeedsLayout = true;
            }
        }

        public virtual void ClearViews()
        {
            using var _ = _children.EnterLock(true);
            // A copy is iterated because RemoveView removes items from the list being enumerated.
            _children.ToList().ForEach(RemoveView);
        }

        public virtual void OrderViews()
        {
            _children.Sort(_comparer);
        }

        public override void ResetAbsoluteFrame()
        {
            base.ResetAbsoluteFrame();
            foreach (var b in Children)
            {
                b.ResetAbsoluteFrame();
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                using var _ = _children.EnterLock(true);
                foreach (var child in _children)
                {
                    child.Dispose();
                }

                _children.Clear();
            }
        }

        private class ZIndexStableComparer(IList<View> container) : IComparer<View>
        {
            private readonly Comparer<int> _intComparer = Comparer<int>.Default;
            private readonly Comparer<uint> _uintComparer = Comparer<uint>.Default;

            public int Compare(View? x, View? y)
            {
                if (x != null && y != null && x.ZIndex == y.ZIndex)
                {
                    // Ties are broken by current list position, so sorting leaves equal-ZIndex
                    // views in their existing relative order. A null view compares as ZIndex 0.
                    return _intComparer.Compare(container.IndexOf(x), container.IndexOf(y));
                }

                return _uintComparer.Compare(x?.ZIndex ?? 0, y?.ZIndex ?? 0);
            }
        }
    }
}
