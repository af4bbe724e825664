/*
 * Clears the data grid's selection when a context menu is requested on empty space. Empty space is
 * a source that lies neither inside a DataGridRow nor under a GridHeaderDecorator. Requests on
 * rows or headers leave the selection as it is.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using Avalonia.Xaml.Interactivity;
using Pelberia.Themes.Avalonia.Controls;

namespace Pelberia.Editor.View.Behaviors;

public class DeselectingIfContextMenuOnEmptySpaceBehavior : Behavior<DataGrid>
{
	protected override void OnAttached()
	{
		base.OnAttached();

		if (AssociatedObject is null)
			return;

		AssociatedObject.ContextRequested += AssociatedObject_ContextRequested;
	}

	private void AssociatedObject_ContextRequested(object? sender, ContextRequestedEventArgs e)
	{
		if (AssociatedObject == null)
			return;

		// figure out where the click was
		Control? control = e.Source as Control;
		// The row is looked up through the visual tree.
		DataGridRow? originalSource = control?.FindAncestorOfType<DataGridRow>();

		Interactive? interactive = e.Source as Interactive;
		// The header is looked up through the interactive parent chain.
		GridHeaderDecorator? headerSource = interactive?.FindInteractiveParent<GridHeaderDecorator>();

		if (originalSource != null || headerSource != null)
			return;

		// Clearing before the menu opens means any menu shown there acts on an empty selection.
		AssociatedObject.SelectedItems.Clear();
	}

	protected override void OnDetaching()
	{
		if (AssociatedObject is null)
			return;

		AssociatedObject.ContextRequested -= AssociatedObject_ContextRequested;
	}

}
