/*
 * Exposes a ScrollViewer's ScrollChanged event as an observable of its args, and passes the viewer
 * on to the base constructor.
 */
using System;
using System.Reactive.Linq;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Reactive;
using Avalonia.Input;
using Avalonia.VisualTree;
using Avalonia.Controls.Generators;
namespace Avalonia.Controls
{
    using System;
    using System.Reactive.Linq;
    using Avalonia.Controls.Primitives;
    using Avalonia.Interactivity;
    public class RxScrollViewerEvents : RxTemplatedControlEvents
    {
        private readonly ScrollViewer _data;
        public RxScrollViewerEvents(ScrollViewer data) : base(data)
        {
            _data = data;
        }
        /// <summary>
        /// Scroll changes can fire often. Each subscription keeps its handler on the viewer until
        /// it is disposed, which keeps the observer reachable from the viewer.
        /// </summary>
        public IObservable<ScrollChangedEventArgs> ScrollChanged => Observable
            . FromEvent<EventHandler<ScrollChangedEventArgs>, ScrollChangedEventArgs>(eventHandler => { return  (sender, e) =>
            { eventHandler(e); }; }
            , x => _data.ScrollChanged += x, x => _data.ScrollChanged -= x);
    }
}
