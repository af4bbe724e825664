/*
 * Doubles underscores so they display literally rather than as access keys; null passes through.
 */
namespace Pelberia.Editor.ViewModel.Extensions
{
    public static class MenuItemViewModelNameExtensions
    {
        public static string? EscapeAccessKeyMarker(this string? text)
        {
            return text?.Replace("_", "__");
        }
    }
}
