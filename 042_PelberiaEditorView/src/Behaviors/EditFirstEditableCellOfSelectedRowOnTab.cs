/*
 * Makes Tab start editing the current row when the grid is not already editing.
 */
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Xaml.Interactivity;
using Pelberia.Themes.Avalonia.Controls;

namespace Pelberia.Editor.View.Behaviors;

public class EditFirstEditableCellOfSelectedRowOnTab : Behavior<GridView>
{
	protected GridView _grid => AssociatedObject!;

	protected override void OnAttached()
	{
		// Contained navigation keeps Tab focus cycling inside the grid.
		KeyboardNavigation.SetTabNavigation(_grid, KeyboardNavigationMode.Contained);
		// Tunnel routing lets the grid see Tab before child elements use it to move focus.
		_grid.AddHandler(InputElement.KeyDownEvent, OnGridKeyDown, RoutingStrategies.Tunnel);
	}

	protected override void OnDetaching()
	{
		_grid.RemoveHandler(InputElement.KeyDownEvent, OnGridKeyDown);
	}

	private void OnGridKeyDown(object? sender, KeyEventArgs e)
	{
		if (e.Key is not Key.Tab)
			return;

		if (_grid.IsEditing)
			return;

		// Handled only when BeginEdit reports success; otherwise Tab continues with normal
		// navigation.
		e.Handled = _grid.BeginEdit();
	}
}
