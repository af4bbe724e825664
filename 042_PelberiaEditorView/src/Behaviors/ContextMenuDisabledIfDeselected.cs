/*
 * Suppresses the grid's context menu while nothing is selected. It does this by marking the
 * context request handled when SelectedItems is empty or the grid reference is null.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Xaml.Interactivity;
using Pelberia.Themes.Avalonia.Controls;

namespace Pelberia.Editor.View.Behaviors;

public class ContextMenuDisabledIfDeselected : Behavior<GridView>
{
	protected override void OnAttached()
	{
		base.OnAttached();
		// Direct plus Bubble catches requests raised on the grid itself as well as those bubbling
		// up from its rows and cells.
		AssociatedObject?.AddHandler(Control.ContextRequestedEvent, OnContextRequested, RoutingStrategies.Direct | RoutingStrategies.Bubble);
	}

	protected override void OnDetaching()
	{
		base.OnDetaching();
		AssociatedObject?.RemoveHandler(Control.ContextRequestedEvent, OnContextRequested);
	}

	private void OnContextRequested(object? sender, ContextRequestedEventArgs e)
		=> e.Handled = AssociatedObject?.SelectedItems.Count is 0 or null;
}
