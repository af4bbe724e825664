/*
 * Lets the Tick event of any IRenderTimer be observed as a stream of TimeSpan values.
 */
using System;
using System.Reactive.Linq;
using Avalonia.Controls;
using Avalonia;
using Avalonia.Rendering;

namespace Avalonia.Rendering
{
	public class RxIRenderTimerEvents
	{
		private readonly IRenderTimer _data;
		
		public RxIRenderTimerEvents(IRenderTimer data)
		{
			_data = data;
		}
		/// <summary>
		/// Action&lt;TimeSpan&gt; already carries just the value, so obj passes straight through;
		/// nothing is attached until Subscribe.
		/// </summary>
		public IObservable<System.TimeSpan> Tick 
			=> Observable.FromEvent<Action<System.TimeSpan>, System.TimeSpan>(
				eventHandler => (System.TimeSpan obj) => eventHandler(obj),
				x => _data.Tick += x,
				x => _data.Tick -= x
			);
	}
}
