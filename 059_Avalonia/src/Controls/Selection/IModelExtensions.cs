/*
 * Gives any ISelectionModel an Events() extension that returns a wrapper whose four properties
 * turn the model's indexes-changed, selection-changed, lost-selection and source-reset events into
 * observables. Unlike the control wrappers, this one has no base wrapper, so only these four
 * events are exposed. Each property read builds a new FromEvent observable that attaches its
 * handler on subscribe and detaches it on dispose.
 */
using System;
using System.Reactive.Linq;

namespace Avalonia.Controls.Selection
{
    /// <summary>
    /// This EventExtensions shares its name with the classes in the Primitives and Utils
    /// namespaces, so which Events() overloads a caller sees depends on the namespaces it imports.
    /// </summary>
    public static class EventExtensions
    {
        public static RxISelectionModelEvents Events(this ISelectionModel item)
        {
            return new RxISelectionModelEvents(item);
        }
    }

    public class RxISelectionModelEvents
    {
        private readonly ISelectionModel _data;

        public RxISelectionModelEvents(ISelectionModel data)
        {
            _data = data;
        }

        public IObservable<SelectionModelIndexesChangedEventArgs> IndexesChanged { get => Observable.FromEvent<EventHandler<SelectionModelIndexesChangedEventArgs>, SelectionModelIndexesChangedEventArgs>(eventHandler => (sender, e) => eventHandler(e), x => _data.IndexesChanged += x, x => _data.IndexesChanged -= x); }
        /// <summary>
        /// LostSelection and SourceReset carry only EventArgs, so observers must query the model to
        /// learn what the selection or source now holds.
        /// </summary>
        public IObservable<EventArgs> LostSelection { get => Observable.FromEvent<EventHandler, EventArgs>(eventHandler => (sender, e) => eventHandler(e), x => _data.LostSelection += x, x => _data.LostSelection -= x); }
        public IObservable<SelectionModelSelectionChangedEventArgs> SelectionChanged { get => Observable.FromEvent<EventHandler<SelectionModelSelectionChangedEventArgs>, SelectionModelSelectionChangedEventArgs>(eventHandler => (sender, e) => eventHandler(e), x => _data.SelectionChanged += x, x => _data.SelectionChanged -= x); }
        public IObservable<EventArgs> SourceReset { get => Observable.FromEvent<EventHandler, EventArgs>(eventHandler => (sender, e) => eventHandler(e), x => _data.SourceReset += x, x => _data.SourceReset -= x); }
    }
}
