/*
 * Wraps OpenGlBitmap in an adapter whose Invalidated property observes the bitmap's Invalidated
 * event. Unlike the CroppedBitmap adapter, it has no base class.
 */
using System;
using System.Reactive.Linq;
using Avalonia.OpenGL.Imaging;
#pragma warning disable 1591

namespace Avalonia.OpenGL.Imaging
{
    public static class EventExtensions
    {
        public static RxOpenGlBitmapEvents Events(this OpenGlBitmap item) => new RxOpenGlBitmapEvents(item);
    }
    
    public class RxOpenGlBitmapEvents
    {
        private readonly OpenGlBitmap _data;

        public RxOpenGlBitmapEvents(OpenGlBitmap data)
        {
            _data = data;
        }
        
        /// <summary>
        /// Subscribing attaches a handler and disposing detaches it; the sender is dropped.
        /// </summary>
        public IObservable<EventArgs> Invalidated => Observable.FromEvent<EventHandler, EventArgs>(
            eventHandler => (sender, e) => eventHandler(e),
            x => _data.Invalidated += x,
            x => _data.Invalidated -= x);
    }
}
