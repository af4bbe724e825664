/*
 * Restores a ListBox selection from its view model. Each time the DataContext, taken as TSource,
 * raises PropertyChanged for the configured property name, a call is posted to the UI thread that
 * selects the index given by the selector if nothing is selected. Switch drops the previous
 * source's subscription when the DataContext changes, and a DataContext that is not TSource or
 * lacks INotifyPropertyChanged produces no notifications.
 */
using System;
using System.ComponentModel;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Threading;

namespace Pelberia.Controls.Behaviors
{
    public class RestoreSelectedIndexBehavior<TSource> : BehaviorBase<ListBox>, IDisposable
        where TSource : class
    {
        private readonly string _propertyName;
        private readonly Func<TSource, int> _sourceIndexSelector;
        private IDisposable? _subscription;

        public RestoreSelectedIndexBehavior(ListBox listBox, string propertyName, Func<TSource, int> sourceIndexSelector)
            : base(listBox)
        {
            System.CommonContract.Requires<ArgumentNullException>(listBox != null);
            System.CommonContract.Requires<ArgumentNullException>(sourceIndexSelector != null);

            _propertyName = propertyName;
            _sourceIndexSelector = sourceIndexSelector;
        }

        public void Dispose() => OnDetached();

        protected override void OnAttached()
        {
            // Disposes any earlier subscription first, so attaching twice does not leave two
            // active subscriptions.
            OnDetached();
            _subscription = AssociatedObject
                .GetObservable(StyledElement.DataContextProperty)
                .Select(dataContext => dataContext as TSource)
                .Select(source => ObservePropertyChanges(source))
                .Switch()
                .Subscribe(source =>
                {
                    // Post queues the restore on the UI thread instead of running it inside the
                    // PropertyChanged handler.
                    Dispatcher.UIThread.Post(() => RestoreSelectedIndex(source));
                });
        }

        protected override void OnDetached()
        {
            _subscription?.Dispose();
            _subscription = null;
        }

        private void RestoreSelectedIndex(TSource source)
        {
            // These conditions are checked again when the posted call runs. It does nothing if the
            // behavior was detached in the meantime, if an item is already selected, or if the
            // DataContext has changed to another object.
            if (_subscription is not null && AssociatedObject.SelectedIndex == -1 &&
                ReferenceEquals(AssociatedObject.DataContext, source))
            {
                var sourceIndex = _sourceIndexSelector(source);
                // An index outside 0..ItemCount-1 is ignored; e.g. with 5 items, both -1 and 5 are
                // skipped.
                if (sourceIndex >= 0 && sourceIndex < AssociatedObject.ItemCount)
                    AssociatedObject.SetCurrentValue(ListBox.SelectedIndexProperty, sourceIndex);
            }
        }

        private IObservable<TSource> ObservePropertyChanges(TSource source)
        {
            if (source is not INotifyPropertyChanged notifier)
                return Observable.Empty<TSource>();

            return Observable
                .FromEventPattern<PropertyChangedEventHandler, PropertyChangedEventArgs>(handler => notifier.PropertyChanged += handler, handler => notifier.PropertyChanged -= handler)
                .Where(e => e.EventArgs.PropertyName == _propertyName)
                .Select(_ => source);
        }
    }
}
