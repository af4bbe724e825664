/*
 * Lists the four sides an info bubble can be placed on, plus an automatic choice.
 */
namespace Pelberia.Editor.ViewModel.Dialogs.Info
{
    public enum BubblePlacementMode
    {
        Top,
        Bottom,
        Left,
        Right,
        Auto,
    }
}
