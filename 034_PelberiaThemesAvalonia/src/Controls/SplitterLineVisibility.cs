/*
 * When a splitter line shows: never, always, or only when resizing is allowed.
 */
namespace Pelberia.Themes.Avalonia.Controls
{
    public enum SplitterLineVisibility
    {
        Hidden,
        Visible,
        VisibleWhenResizeAllowed
    }
}
