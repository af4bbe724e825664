/*
 * Gives Avalonia objects an Events() method that returns a new wrapper holding the object, whose
 * properties expose its .NET events as observables.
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

namespace Avalonia
{
	public static class EventExtensions
	{
		public static RxApplicationEvents Events(this Application item)
		{
			return new RxApplicationEvents(item);
		}

		public static RxAvaloniaObjectEvents Events(this AvaloniaObject item)
		{
			return new RxAvaloniaObjectEvents(item);
		}

		public static RxStyledElementEvents Events(this StyledElement item)
		{
			return new RxStyledElementEvents(item);
		}

		/// <summary>
		/// C# picks the overload by static type, so a Visual-typed variable gets RxVisualEvents
		/// with all inherited streams, while an AvaloniaObject-typed one gets only PropertyChanged.
		/// </summary>
		public static RxVisualEvents Events(this Visual item)
		{
			return new RxVisualEvents(item);
		}
	}
}
