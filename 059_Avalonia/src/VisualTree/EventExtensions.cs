/*
 * Adds an Events() overload for Visual that returns RxIVisualEvents, giving only the visual-tree
 * attach and detach streams.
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

namespace Avalonia.VisualTree
{
	public static class EventExtensions
	{
		/// <summary>
		/// Avalonia.EventExtensions also defines Events(this Visual); which one a call binds to
		/// depends on the namespace imported at the call site.
		/// </summary>
		public static RxIVisualEvents Events(this Visual item)
		{
			return new RxIVisualEvents(item);
		}
	}
}
