/*
 * Drag-and-drop wrappers for clip rows. The generic wrapper uses the sport name as the descriptor,
 * and the basketball wrapper uses a game description instead.
 */
using Pelberia.Client.Controls.Avalonia.DragDrop;

namespace Pelberia.Editor.ViewModel.Panels;

public class GenericSportsContentDecorator<TContent>(TContent content) : IDraggableContent
	where TContent : CustomerClipRowBaseViewModel
{
	protected readonly TContent Content = content;

	object IDraggableContent.Content => Content;
	public virtual string DragTitle => Content.Title;
	public virtual string DragDescriptor => Content.SportsData.Sport;
}

public class BasketballSportsContentDecorator(CustomerClipRowBaseViewModel content) : GenericSportsContentDecorator<CustomerClipRowBaseViewModel>(content)
{
	/// <summary>
	/// If GetSportsData returns null, the ?. operator makes the descriptor null.
	/// </summary>
	public override string DragDescriptor => Content.GetSportsData("game.description")?.ToString();
}
