/*
 * Share permission levels with explicit values, Viewer as 0 and Editor as 1, so the numbers stay
 * fixed.
 */
namespace Pelberia.Editor.ViewModel.Dialogs
{
    public enum TeamMemberSharePermission
    {
        Viewer = 0,
        Editor = 1
    }
}
