/*
 * Turns SleepLoopRenderTimer's Tick into an observable of TimeSpan. There is no Events extension
 * here, so the adapter is constructed directly with the timer.
 */
using System;
using System.Reactive.Linq;
using Avalonia.Rendering;
#pragma warning disable 1591

namespace Avalonia.Rendering
{
    public class RxSleepLoopRenderTimerEvents
    {
        private readonly SleepLoopRenderTimer _data;

        public RxSleepLoopRenderTimerEvents(SleepLoopRenderTimer data)
        {
            _data = data;
        }
        
        /// <summary>
        /// Each Tick's TimeSpan value becomes one OnNext, and the handler exists only while someone
        /// is subscribed.
        /// </summary>
        public IObservable<TimeSpan> Tick => Observable.FromEvent<Action<TimeSpan>, TimeSpan>(
            eventHandler => obj => eventHandler(obj),
            x => _data.Tick += x,
            x => _data.Tick -= x);
    }
}
