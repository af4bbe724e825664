/*
 * Exposes the TimePicker's SelectedTimeChanged event as an observable of its change arguments. It
 * derives from the templated-control wrapper, so the inherited members stay reachable through the
 * same object.
 */
using Avalonia.Controls.Primitives;
using System;
using System.Reactive.Linq;

namespace Avalonia.Controls
{
    public class RxTimePickerEvents : Primitives.RxTemplatedControlEvents
    {
        private readonly TimePicker _data;

        public RxTimePickerEvents(TimePicker data) : base(data)
        {
            _data = data;
        }

        public IObservable<TimePickerSelectedValueChangedEventArgs> SelectedTimeChanged { get => Observable.FromEvent<EventHandler<TimePickerSelectedValueChangedEventArgs>, TimePickerSelectedValueChangedEventArgs>(eventHandler => (sender, e) => eventHandler(e), x => _data.SelectedTimeChanged += x, x => _data.SelectedTimeChanged -= x); }
    }
}
