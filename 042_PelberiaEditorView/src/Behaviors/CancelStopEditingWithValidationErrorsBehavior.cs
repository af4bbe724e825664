/*
 * Keeps a grid cell in edit mode while its TextBox shows validation errors. When a cell is
 * prepared for editing, a bubbling lost-focus handler is attached to its TextBox. That handler
 * swallows focus loss while errors exist. When the edit ends, a commit with errors is cancelled;
 * in every other case the handler is removed again.
 */
using System;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using Avalonia.Xaml.Interactivity;
using Pelberia.Themes.Avalonia.Controls;

namespace Pelberia.Editor.View.Behaviors;

public class CancelStopEditingWithValidationErrorsBehavior : Behavior<GridView>
{
	protected override void OnAttached()
	{
		base.OnAttached();
		// Editing elements come and go per cell, so the focus handler is attached each time a cell
		// is prepared rather than once on the grid.
		AssociatedObject!.PreparingCellForEdit += AssociatedObjectOnPreparingCellForEdit;
		AssociatedObject!.CellEditEnding += AssociatedObjectOnCellEditEnding;
	}

	protected override void OnDetaching()
	{
		base.OnDetaching();
		AssociatedObject!.PreparingCellForEdit -= AssociatedObjectOnPreparingCellForEdit;
		AssociatedObject!.CellEditEnding -= AssociatedObjectOnCellEditEnding;
	}

	private void AssociatedObjectOnPreparingCellForEdit(object? sender, DataGridPreparingCellForEditEventArgs e)
	{
		// Lost focus only bubbles, so this handler sees focus loss on the TextBox before the grid does.
		if (e.EditingElement is TextBox textBox)
			textBox.AddHandler(InputElement.LostFocusEvent,
				new EventHandler<RoutedEventArgs>(TextBoxOnPreviewLostKeyboardFocus), RoutingStrategies.Bubble);
	}

	private void TextBoxOnPreviewLostKeyboardFocus(object? sender, RoutedEventArgs e)
	{
		// A TextBox without errors lets focus loss pass through, so the grid can end the edit
		// normally.
		if (DataValidationErrors.GetHasErrors(sender as TextBox))
			e.Handled = true;
	}

	private void AssociatedObjectOnCellEditEnding(object? sender, DataGridCellEditEndingEventArgs e)
	{
		// The editing element may be the TextBox itself or a template holding one; in that case
		// the first descendant TextBox is used. Without any TextBox, the edit ends untouched.
		if ((e.EditingElement as TextBox ??
			e.EditingElement.GetVisualDescendants().OfType<TextBox>().FirstOrDefault()) is not { } textBox)
			return;

		if (DataValidationErrors.GetHasErrors(textBox) && e.EditAction == DataGridEditAction.Commit)
		{
			// Otherwise the textbox will display a second validation error tooltip, and the error will not be shown
			e.Cancel = true;
		}
		else
		{
			// Reached on an error-free commit or on a cancel. A cancelled commit keeps the
			// handler, so focus stays guarded until the value is valid.
			textBox.RemoveHandler(InputElement.LostFocusEvent,
				new EventHandler<RoutedEventArgs>(TextBoxOnPreviewLostKeyboardFocus));
		}
	}
}
