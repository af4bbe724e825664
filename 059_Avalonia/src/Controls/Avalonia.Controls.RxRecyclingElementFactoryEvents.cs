/*
 * Offers a RecyclingElementFactory's SelectTemplateKey event as an observable of its args. Unlike
 * the control wrappers, it has no base class and holds only the factory.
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
    public class RxRecyclingElementFactoryEvents
    {
        private readonly RecyclingElementFactory _data;
        public RxRecyclingElementFactoryEvents(RecyclingElementFactory data)
        {
            _data = data;
        }
        /// <summary>
        /// Subscribers receive the args object itself, so anything they set on it is set on the
        /// instance the factory raised.
        /// </summary>
        public IObservable<SelectTemplateEventArgs> SelectTemplateKey => Observable
            . FromEvent<EventHandler<SelectTemplateEventArgs>, SelectTemplateEventArgs>(eventHandler => { return  (sender, e) =>
            { eventHandler(e); }; }
            , x => _data.SelectTemplateKey += x, x => _data.SelectTemplateKey -= x);
    }
}
