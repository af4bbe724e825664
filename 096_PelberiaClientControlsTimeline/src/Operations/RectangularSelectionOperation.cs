/*
 * Enumerates rectangular selection input events and the commands None, Update and UpdateAndFinish.
 */
namespace Pelberia.Client.Controls.Timeline.Operations
{
    public enum RectangularSelectionCommand
    {
        None,
        Update,
        UpdateAndFinish
    }

    public enum RectangularSelectionEvent
    {
        MouseDown,
        MouseMove,
        MouseUp,
        ContextScroll
    }
}
