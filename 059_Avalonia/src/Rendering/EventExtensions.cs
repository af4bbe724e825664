/*
 * Adds Events() to renderer and render-timer types, each overload wrapping its argument in a new
 * wrapper that turns the object's events into observables.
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

namespace Avalonia.Rendering
{
	public static class EventExtensions
	{
		public static RxDefaultRenderTimerEvents Events(this DefaultRenderTimer item)
		{
			return new RxDefaultRenderTimerEvents(item);
		}

		/// <summary>
		/// Accepts any IRenderer implementation; the returned wrapper reaches only the interface's
		/// SceneInvalidated event, whatever concrete renderer is passed.
		/// </summary>
		public static RxIRendererEvents Events(this IRenderer item)
		{
			return new RxIRendererEvents(item);
		}

		public static RxIRenderTimerEvents Events(this IRenderTimer item)
		{
			return new RxIRenderTimerEvents(item);
		}

		public static RxSleepLoopRenderTimerEvents Events(this SleepLoopRenderTimer item)
		{
			return new RxSleepLoopRenderTimerEvents(item);
		}
	}
}
