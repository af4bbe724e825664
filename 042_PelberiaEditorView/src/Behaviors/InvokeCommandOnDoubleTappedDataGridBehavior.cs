/*
 * Runs a bound command when the data grid is double-tapped. Taps whose source sits inside a scroll
 * bar, a column header or the last editing element are ignored. The editing element is recorded as
 * each cell is prepared for edit, so later double taps inside it can be recognised. The command
 * runs with a null parameter only when CanExecute(null) returns true.
 */
using System.Linq;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using Avalonia.Xaml.Interactivity;

namespace Pelberia.Editor.View.Behaviors;

public class InvokeCommandOnDoubleTappedDataGridBehavior : Behavior<DataGrid>
{
	public static readonly DirectProperty<InvokeCommandOnDoubleTappedDataGridBehavior, ICommand?> CommandProperty =
		AvaloniaProperty.RegisterDirect<
			InvokeCommandOnDoubleTappedDataGridBehavior,
			ICommand?>(nameof(Command),
				o => o.Command,
				(o, v) => o.Command = v);

	private ICommand? _command;
	/// <summary>
	/// Last element handed out by PreparingCellForEdit; it stays set after that edit ends.
	/// </summary>
	private Control? _editingElement;

	public ICommand? Command
	{
		get => _command;
		set => SetAndRaise(CommandProperty, ref _command, value);
	}

	protected override void OnAttached()
	{
		base.OnAttached();
		AssociatedObject!.DoubleTapped += AssociatedObject_DoubleTapped;
		AssociatedObject.PreparingCellForEdit += AssociatedObject_PreparingCellForEdit;
	}

	protected override void OnDetaching()
	{
		base.OnDetaching();
		AssociatedObject!.DoubleTapped -= AssociatedObject_DoubleTapped;
		AssociatedObject.PreparingCellForEdit -= AssociatedObject_PreparingCellForEdit;
	}

	private void AssociatedObject_PreparingCellForEdit(object? sender,
		DataGridPreparingCellForEditEventArgs e) => _editingElement = e.EditingElement;

	private void AssociatedObject_DoubleTapped(object? sender, RoutedEventArgs e)
	{
		// Check if double tap was on scrollbar
		if (e.Source is Visual visualSource)
		{
			// The checks start from the source's visual parent and walk up through its ancestors.
			var visualParentSource = visualSource.GetVisualParent();

			// Check if source is scrollbar
			if (visualParentSource?.FindAncestorOfType<ScrollBar>() != null
				// Check if source is header
				|| visualParentSource!.GetSelfAndVisualAncestors().OfType<DataGridColumnHeader>().Any()
				// Check if double tap was cell type itself (single tap opens drop down menu)
				|| visualParentSource!.GetSelfAndVisualAncestors().Contains(_editingElement))
				return;
		}
		// A source that is not a Visual skips all checks and goes straight to the command.
		if (Command?.CanExecute(null) == true)
			Command.Execute(null);
	}
}
