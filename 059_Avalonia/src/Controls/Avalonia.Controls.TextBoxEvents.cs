/*
 * Exposes a TextBox's copy, cut and paste clipboard events as observables of routed event args,
 * and passes the text box to the base constructor. The three properties differ only in which event
 * they hook. Each adds its handler when subscribed and removes it when the subscription is
 * disposed.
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
    using Avalonia.Controls.Primitives;
    using Avalonia.Interactivity;
    public class RxTextBoxEvents : RxTemplatedControlEvents
    {
        private readonly TextBox _data;
        public RxTextBoxEvents(TextBox data) : base(data)
        {
            _data = data;
        }
        /// <summary>
        /// Observers run during the event raise, so they see the args before the text box's raising
        /// code continues.
        /// </summary>
        public IObservable<RoutedEventArgs> CopyingToClipboard => Observable
            . FromEvent<EventHandler<RoutedEventArgs>, RoutedEventArgs>(eventHandler => { return  (sender, e) =>
            { eventHandler(e); }; }
            , x => _data.CopyingToClipboard += x, x => _data.CopyingToClipboard -= x);
        public IObservable<RoutedEventArgs> CuttingToClipboard => Observable
            . FromEvent<EventHandler<RoutedEventArgs>, RoutedEventArgs>(eventHandler => { return  (sender, e) =>
            { eventHandler(e); }; }
            , x => _data.CuttingToClipboard += x, x => _data.CuttingToClipboard -= x);
        public IObservable<RoutedEventArgs> PastingFromClipboard => Observable
            . FromEvent<EventHandler<RoutedEventArgs>, RoutedEventArgs>(eventHandler => { return  (sender, e) =>
            { eventHandler(e); }; }
            , x => _data.PastingFromClipboard += x, x => _data.PastingFromClipboard -= x);
    }
}
