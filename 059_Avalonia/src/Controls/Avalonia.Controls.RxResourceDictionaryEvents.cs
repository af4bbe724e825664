/*
 * Presents a ResourceDictionary's OwnerChanged event as an observable. It has no base class, and
 * the dictionary is the only state it holds.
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
    public class RxResourceDictionaryEvents
    {
        private readonly ResourceDictionary _data;
        public RxResourceDictionaryEvents(ResourceDictionary data)
        {
            _data = data;
        }
        /// <summary>
        /// OwnerChanged is a plain EventHandler, so the delegate type here is the non-generic one,
        /// while the args type is still EventArgs.
        /// </summary>
        public IObservable<System.EventArgs> OwnerChanged => Observable
            . FromEvent<EventHandler, System.EventArgs>(eventHandler => { return  (sender, e) =>
            { eventHandler(e); }; }
            , x => _data.OwnerChanged += x, x => _data.OwnerChanged -= x);
    }
}
