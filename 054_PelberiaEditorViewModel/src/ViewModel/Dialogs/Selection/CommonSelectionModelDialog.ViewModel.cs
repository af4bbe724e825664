/*
 * Single is zero, so it means neither the Multiple nor the Toggle flag is set.
 */
namespace Pelberia.Editor.ViewModel.ViewModel.Dialogs.Selection
{
    [System.Flags]
    public enum CommonSelectionMode
    {
        Single = 0,
        Multiple = 1 << 0,
        Toggle = 1 << 1
    }
}
