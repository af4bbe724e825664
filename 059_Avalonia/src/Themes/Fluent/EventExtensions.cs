/*
 * Adds Events() to FluentTheme, returning a new RxFluentThemeEvents that exposes OwnerChanged and
 * the inherited PropertyChanged as observables.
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
using Avalonia.Themes.Fluent;
using System.Reactive.Linq;

namespace Avalonia.Themes.Fluent
{
	public static class EventExtensions
	{
		public static RxFluentThemeEvents Events(this FluentTheme item)
		{
			return new RxFluentThemeEvents(item);
		}
	}
}
