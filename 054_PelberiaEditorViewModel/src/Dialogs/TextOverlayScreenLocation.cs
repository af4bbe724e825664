/*
 * Lists the four screen corners where a text overlay can be placed.
 */
namespace Pelberia.Editor.ViewModel.Dialogs
{
	public enum TextOverlayScreenLocation
	{
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight
	}
}
