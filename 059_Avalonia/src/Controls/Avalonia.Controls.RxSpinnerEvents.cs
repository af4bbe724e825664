/*
 * Wraps a Spinner's Spin event as an observable of SpinEventArgs, and hands the spinner to the
 * base constructor.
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
    public class RxSpinnerEvents : RxTemplatedControlEvents
    {
        private readonly Spinner _data;
        public RxSpinnerEvents(Spinner data) : base(data)
        {
            _data = data;
        }
        /// <summary>
        /// The handler is attached on subscribe and detached on dispose. A subscription that is
        /// never disposed never completes and stays attached.
        /// </summary>
        public IObservable<SpinEventArgs> Spin => Observable
            . FromEvent<EventHandler<SpinEventArgs>, SpinEventArgs>(eventHandler => { return  (sender, e) =>
            { eventHandler(e); }; }
            , x => _data.Spin += x, x => _data.Spin -= x);
    }
}
