/*
 * Exposes a NumericUpDown's spin and value-change events as observables of their args, and passes
 * the control to the base constructor. Handlers are attached per subscription and removed when
 * that subscription is disposed.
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
    using Avalonia.Controls;
    using Avalonia.Controls.Primitives;
    using Avalonia.Interactivity;
    public class RxNumericUpDownEvents : RxTemplatedControlEvents
    {
        private readonly NumericUpDown _data;
        public RxNumericUpDownEvents(NumericUpDown data) : base(data)
        {
            _data = data;
        }
        /// <summary>
        /// Forwards the same SpinEventArgs instance that the control raised; the sender is not
        /// passed on.
        /// </summary>
        public IObservable<SpinEventArgs> Spinned => Observable
            . FromEvent<EventHandler<SpinEventArgs>, SpinEventArgs>(eventHandler => { return  (sender, e) =>
            { eventHandler(e); }; }
            , x => _data.Spinned += x, x => _data.Spinned -= x);
        /// <summary>
        /// Observers run inside the control's raising of ValueChanged, so long work in them delays
        /// the control.
        /// </summary>
        public IObservable<NumericUpDownValueChangedEventArgs> ValueChanged => Observable
            . FromEvent<EventHandler<NumericUpDownValueChangedEventArgs>, NumericUpDownValueChangedEventArgs>(eventHandler => { return  (sender, e) =>
            { eventHandler(e); }; }
            , x => _data.ValueChanged += x, x => _data.ValueChanged -= x);
    }
}
