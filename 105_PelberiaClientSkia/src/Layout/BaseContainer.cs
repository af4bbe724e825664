/*
 * Base for views that hold child views. It draws itself and its children into a shared SkiaSharp
 * canvas, drawing children in ascending ZIndex order and skipping hidden ones. Its render layer
 * acts as a floor for its children's layers. Subclasses supply the child sequence and may choose
 * to draw themselves above their children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;

namespace Pelberia.Client.Skia.Layout
{
    public abstract class BaseContainer : View
    {
        public abstract IEnumerable<View> Children { get; }

        public virtual bool HasZIndexHigherThanChildren => false;

        public override RenderLayerType RenderLayerType
        {
            get => base.RenderLayerType;

            set
            {
                base.RenderLayerType = value;

                foreach (var child in Children)
                {
                    // Raises each child to at least this layer by numeric enum value. For example,
                    // setting the container to 2 lifts a child at 1 to 2 but leaves a child at 3
                    // unchanged.
                    child.RenderLayerType = (RenderLayerType)Math.Max((int)child.RenderLayerType, (int)RenderLayerType);
                }
            }
        }

        protected override void RenderSelf(SKCanvas canvas, SKImageInfo info)
        {
        }

        public override void Render(SKCanvas canvas, SKImageInfo info, RenderLayerType layerType)
        {
            // When true, children are drawn first so the container's own painting lands on top of
            // them.
            if (HasZIndexHigherThanChildren)
            {
                RenderChildren(canvas, info, layerType);
                base.Render(canvas, info, layerType);
            }
            else
            {
                base.Render(canvas, info, layerType);
                RenderChildren(canvas, info, layerType);
            }
        }

        private void RenderChildren(SKCanvas canvas, SKImageInfo info, RenderLayerType layerType)
        {
            // The lock is taken only when the child sequence is a ConcurrentList. OrderBy is
            // stable, so children with equal ZIndex keep their list order.
            using var _ = (Children as ConcurrentList<View>)?.EnterLock(false);
            foreach (var subview in Children.OrderBy(x => x.ZIndex))
            {
                if (!subview.Hidden)
                {
                    subview.Render(canvas, info, layerType);
                }
            }
        }
    }
}
