/*
 * Adds Events() to DispatcherTimer; each call returns a new RxDispatcherTimerEvents holding the
 * timer, whose Tick property turns the timer's ticks into an observable.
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

namespace Avalonia.Threading
{
	public static class EventExtensions
	{
		public static RxDispatcherTimerEvents Events(this DispatcherTimer item)
		{
			return new RxDispatcherTimerEvents(item);
		}
	}
}
