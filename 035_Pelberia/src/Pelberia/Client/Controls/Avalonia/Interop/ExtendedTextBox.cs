/*
 * A TextBox, styled as a plain TextBox and with undo disabled, that raises ExitEditing on Escape,
 * on unmodified Enter when AcceptsReturn is false, and when focus leaves the editing session. When
 * ListMarker reports list text at the caret, Enter edits the list items instead.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Pelberia.Client.Controls.Avalonia.Tools;

namespace Pelberia.Client.Controls.Avalonia.Interop;

public class ExtendedTextBox : TextBox
{
	protected override Type StyleKeyOverride => typeof(TextBox);
	public event Action? ExitEditing;

	public ExtendedTextBox()
	{
		IsUndoEnabled = false;
	}

	protected override void OnKeyDown(KeyEventArgs? e)
	{
		// Escape always exits. Enter exits only with no modifiers and when AcceptsReturn is false.
		if (e is not null && e.Key is Key.Enter && e.KeyModifiers is KeyModifiers.None && !AcceptsReturn
			|| e?.Key is Key.Escape)
		{
			ExitEditing?.Invoke();
			e.Handled = true;
		}
		else if (e?.Key is Key.Enter && e.KeyModifiers is not KeyModifiers.Shift && ListMarker.TryGetEmptyListItemLineRange(Text, CaretIndex, out int lineStart, out int removeLength))
		{
			string currentText = Text ?? string.Empty;
			Text = currentText.Remove(lineStart, removeLength);
			CaretIndex = lineStart;
			base.OnKeyDown(e);
		}
		else if (e?.Key is Key.Enter && e.KeyModifiers is not KeyModifiers.Shift && ListMarker.TryHandleListEnter(Text, CaretIndex, out string newText, out int newCaretIndex))
		{
			Text = newText;
			CaretIndex = newCaretIndex;
			e.Handled = true;
		}
		else
		{
			base.OnKeyDown(e);
		}
	}

	protected override void OnPointerPressed(PointerPressedEventArgs e)
	{
		Point pointerPosition = e.GetPosition(this);
		// Presses within 4 units of the edge never reach the base TextBox.
		if (IsNearEdge(pointerPosition)) { return; }

		base.OnPointerPressed(e);
	}

	protected override void OnLostFocus(RoutedEventArgs e)
	{
		base.OnLostFocus(e);

		// Deferred at Input priority so the check runs after focus has settled on its new element.
		Dispatcher.UIThread.Post(ExitEditingIfFocusLeftEditingSession, DispatcherPriority.Input);
	}

	private void ExitEditingIfFocusLeftEditingSession()
	{
		if (IsFocused) { return; }
		// Editing stays open when focus moves to chrome, into a registered interop panel, or into
		// a popup anchored in either.
		if (TextEditingChromeFocus.IsWithinScope(TopLevel.GetTopLevel(this)?.FocusManager?.GetFocusedElement())) { return; }

		ExitEditing?.Invoke();
	}

	internal bool IsNearEdge(Point position)
	{
		const double edgeWidth = 4;
		Rect innerBounds = new Rect(Bounds.Size).Inflate(-edgeWidth);

		return !innerBounds.Contains(position);
	}
}
