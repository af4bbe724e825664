/*
 * Exposes a NativeMenuItem's Click event as an observable through two properties, and passes the
 * item to the base constructor.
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
    using Avalonia;
    public class RxNativeMenuItemEvents : RxAvaloniaObjectEvents
    {
        private readonly NativeMenuItem _data;
        public RxNativeMenuItemEvents(NativeMenuItem data) : base(data)
        {
            _data = data;
        }
        public IObservable<System.EventArgs> Click => Observable
            . FromEvent<EventHandler, System.EventArgs>(eventHandler => { return  (sender, e) =>
            { eventHandler(e); }; }
            , x => _data.Click += x, x => _data.Click -= x);
        /// <summary>
        /// Clicked hooks the very same Click event as the property above, so the two observables
        /// emit for the same clicks. Any use of this one draws an obsolete warning at compile time.
        /// </summary>
        [Obsolete("Use Click event.")]
        public IObservable<System.EventArgs> Clicked => Observable
            . FromEvent<EventHandler, System.EventArgs>(eventHandler => { return  (sender, e) =>
            { eventHandler(e); }; }
            , x => _data.Click += x, x => _data.Click -= x);
    }
}
