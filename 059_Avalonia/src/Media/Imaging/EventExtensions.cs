/*
 * Adds an Events extension for CroppedBitmap whose adapter exposes Invalidated as an observable.
 * The adapter derives from RxAvaloniaObjectEvents and passes the bitmap to its base constructor.
 */
using System;
using System.Reactive.Linq;
using Avalonia.Media.Imaging;
#pragma warning disable 1591

namespace Avalonia.Media.Imaging
{
    public static class EventExtensions
    {
        public static RxCroppedBitmapEvents Events(this CroppedBitmap item) => new RxCroppedBitmapEvents(item);
    }
    
    public class RxCroppedBitmapEvents : RxAvaloniaObjectEvents
    {
        private readonly CroppedBitmap _data;

        public RxCroppedBitmapEvents(CroppedBitmap data) : base(data)
        {
            _data = data;
        }
        
        /// <summary>
        /// The handler is added when subscribed and removed on disposal, and subscribers receive
        /// only the EventArgs.
        /// </summary>
        public IObservable<EventArgs> Invalidated => Observable.FromEvent<EventHandler, EventArgs>(
            eventHandler => (sender, e) => eventHandler(e),
            x => _data.Invalidated += x,
            x => _data.Invalidated -= x);
    }
}
