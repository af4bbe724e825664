/*
 * Stacks the tick header, the tick line and the scoped tick line over the same timeline model, and
 * lays out every child with the full scrollable content size instead of the available size.
 */
using ReactiveUI;
using SkiaSharp;
using Pelberia.Client.Skia;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Services;

namespace Pelberia.Client.Controls.Timeline.Views
{
    public class TicklineContainer : Pelberia.Client.Skia.Layout.Container
    {
        private readonly TimelineViewModel _dataContext;

        public TicklineContainer(TimelineViewModel dataContext)
        {
            _dataContext = dataContext;

            DefineViews();
        }

        private void DefineViews()
        {
            // Clearing first keeps a repeated call from adding the children twice.
            ClearViews();

            AddView(new TicklineHeaderView(_dataContext));

            AddView(new TicklineView(_dataContext));

            AddView(new ScopedTicklineView(_dataContext));

            Layout(LayoutFrame);
        }

        protected override void LayoutChildren(SKRect available)
        {
            // Each child gets the same frame: the origin of the available area, sized to the
            // scroll content width and height.
            var layoutFrame = SKRect.Create(available.Location, new SKSize((float)_dataContext.Scroll.HorizontalContentWidth, (float)_dataContext.Scroll.VerticalContentHeight));

            foreach (var view in Children)
            {
                view.Layout(layoutFrame);
            }
        }
    }
}
