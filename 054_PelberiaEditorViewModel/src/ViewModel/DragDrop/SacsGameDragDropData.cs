/*
 * Immutable record holding one long GameId, compared by value.
 */
namespace Pelberia.Editor.ViewModel.ViewModel.DragDrop
{
	public record SacsGameDragDropData(long GameId);
}
