/*
 * Exposes an IGlobalStyles object's added and removed events as observables, each value being the
 * read-only list of styles passed with that event.
 */
using System;
using System.Reactive.Linq;
using Avalonia.Controls;
using Avalonia;
using Avalonia.Styling;
using System.Collections.Generic;

namespace Avalonia.Styling
{
	public class RxIGlobalStylesEvents
	{
		private readonly IGlobalStyles _data;
		
		public RxIGlobalStylesEvents(IGlobalStyles data)
		{
			_data = data;
		}
		/// <summary>
		/// Action&lt;IReadOnlyList&lt;IStyle&gt;&gt; carries the list alone, so the conversion
		/// forwards it unchanged; subscribers see the same list instance the event raised.
		/// </summary>
		public IObservable<System.Collections.Generic.IReadOnlyList<IStyle>> GlobalStylesAdded 
			=> Observable.FromEvent<Action<System.Collections.Generic.IReadOnlyList<IStyle>>, System.Collections.Generic.IReadOnlyList<IStyle>>(
				eventHandler => (System.Collections.Generic.IReadOnlyList<IStyle> obj) => eventHandler(obj),
				x => _data.GlobalStylesAdded += x,
				x => _data.GlobalStylesAdded -= x
			);
		/// <summary>
		/// Built like GlobalStylesAdded but hooked to GlobalStylesRemoved; each property read
		/// yields a separate observable.
		/// </summary>
		public IObservable<System.Collections.Generic.IReadOnlyList<IStyle>> GlobalStylesRemoved 
			=> Observable.FromEvent<Action<System.Collections.Generic.IReadOnlyList<IStyle>>, System.Collections.Generic.IReadOnlyList<IStyle>>(
				eventHandler => (System.Collections.Generic.IReadOnlyList<IStyle> obj) => eventHandler(obj),
				x => _data.GlobalStylesRemoved += x,
				x => _data.GlobalStylesRemoved -= x
			);
	}
}
