/*
 * Plain payload class that does not derive from EventArgs; IsEditEnded holds the constructor's
 * argument.
 */
namespace Pelberia.Editor.Model.Events;

public class ContentEditModeChangedEventArgs
{
    public bool IsEditEnded;
    public ContentEditModeChangedEventArgs(bool isEditEnded)
    {
        IsEditEnded = isEditEnded;
    }
}
