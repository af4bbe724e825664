/*
 * Gives style types an Events() method; each overload wraps its argument in a new matching wrapper
 * whose properties expose the object's events as observables.
 */
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Diagnostics;
using Avalonia.LogicalTree;
using Avalonia.Metadata;
using Avalonia.Reactive;
using Avalonia.Rendering;
using Avalonia.Styling;
using Avalonia.Threading;
using Avalonia.Themes.Fluent;
using Avalonia.VisualTree;
using System.Reactive.Linq;

namespace Avalonia.Styling
{
	public static class EventExtensions
	{
		public static RxIGlobalStylesEvents Events(this IGlobalStyles item)
		{
			return new RxIGlobalStylesEvents(item);
		}

		/// <summary>
		/// Style and Styles get wrappers derived from RxAvaloniaObjectEvents, so both offer
		/// PropertyChanged besides OwnerChanged.
		/// </summary>
		public static RxStyleEvents Events(this Style item)
		{
			return new RxStyleEvents(item);
		}

		public static RxStylesEvents Events(this Styles item)
		{
			return new RxStylesEvents(item);
		}
	}
}
