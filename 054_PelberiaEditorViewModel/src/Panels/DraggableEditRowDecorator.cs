/*
 * Wraps an edit row for drag and drop, exposing the row, its title and an order-based descriptor.
 */
using Pelberia.Client.Controls.Avalonia.DragDrop;

namespace Pelberia.Editor.ViewModel.Panels;

public class DraggableEditRowDecorator(EditRowBaseViewModel content) : IDraggableContent
{
	private readonly EditRowBaseViewModel _content = content;

	object IDraggableContent.Content => _content;
	public virtual string DragTitle => _content.Title;
	/// <summary>
	/// For example, a row whose Order is 3 gets the descriptor "#3".
	/// </summary>
	public virtual string DragDescriptor => $"#{_content.Order}";
}
