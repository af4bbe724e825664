/*
 * Turns the tree view's SelectionChanged event into an observable of SelectionChangedEventArgs.
 * The handler is added on subscription and removed when the subscription is disposed.
 */
using Avalonia.Controls.Primitives;
using System;
using System.Reactive.Linq;

namespace Avalonia.Controls
{
    public class RxTreeViewEvents : Primitives.RxTemplatedControlEvents
    {
        private readonly TreeView _data;

        public RxTreeViewEvents(TreeView data) : base(data)
        {
            _data = data;
        }

        public IObservable<SelectionChangedEventArgs> SelectionChanged { get => Observable.FromEvent<EventHandler<SelectionChangedEventArgs>, SelectionChangedEventArgs>(eventHandler => (sender, e) => eventHandler(e), x => _data.SelectionChanged += x, x => _data.SelectionChanged -= x); }
    }
}
