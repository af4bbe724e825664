using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Avalonia.Input;
using Avalonia.Media;
using Avalonia.VisualTree;
using Avalonia.Collections;

namespace Avalonia.Controls.Primitives
{
    /// <summary>
    /// Events helper class for the IPopupHost type
    /// </summary>
    public class RxIPopupHostEvents
    {
        /// <summary>
        /// Stores the reference to the original object
        /// </summary>
        private readonly IPopupHost _data;

        /// <summary>
        /// Initializes a new instance of the <see cref="RxIPopupHostEvents"/> class.
        /// </summary>
        /// <param name="data">The original object source</param>
        public RxIPopupHostEvents(IPopupHost data)
        {
            // The wrapper depends only on the interface, so any popup host implementation can be
            // wrapped.
            _data = data;
        }


        /// <summary>
        /// Gets the event TemplateApplied as an observable
        /// </summary>
        /// <returns>An observable TemplateApplied</returns>
        public IObservable<TemplateAppliedEventArgs> TemplateApplied => Observable.FromEvent<EventHandler<TemplateAppliedEventArgs>, TemplateAppliedEventArgs>(
            eventHandler =>
            {
                // Disposing the subscription removes the handler, and until then the popup host
                // keeps the subscriber reachable.
                return delegate(object sender, TemplateAppliedEventArgs e) { eventHandler(e); };
            },
            x => _data.TemplateApplied += x,
            x => _data.TemplateApplied -= x);
    }
}
