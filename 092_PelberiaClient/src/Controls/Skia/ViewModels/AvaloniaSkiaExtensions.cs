/*
 * Turns modifier keys and hit-test results into editor decisions: alternate right click,
 * multi-select, link creation, and the cursor for a hovered shape part. Each check reads only its
 * arguments plus PlatformHelper.IsOsx.
 */
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Services;

namespace Pelberia.Client.Controls.Skia.ViewModels;

public static class AvaloniaSkiaExtensions
{
    /// <summary>
    /// This is true only when PlatformHelper.IsOsx is true and Ctrl is the sole modifier. Because
    /// of the exact equality, Ctrl+Shift with a left click returns false.
    /// </summary>
    public static bool IsAlternateRightClick(this ModifierKeys keyModifiers, bool isLeftMouseClick)
    {
        return PlatformHelper.IsOsx && keyModifiers == ModifierKeys.Ctrl && isLeftMouseClick;
    }

    /// <summary>
    /// HasFlag tolerates extra modifiers, so Ctrl+Shift multi-selects when IsOsx is false. When
    /// IsOsx is true, only Cmd counts.
    /// </summary>
    public static bool IsMultiSelecting(this MouseEventData eventData)
    {
        return (eventData.ModifierKeys.HasFlag(ModifierKeys.Ctrl) && !PlatformHelper.IsOsx)
               || (eventData.ModifierKeys.HasFlag(ModifierKeys.Cmd) && PlatformHelper.IsOsx);
    }

    /// <summary>
    /// These are exact matches with no platform check. Ctrl, Ctrl+Alt or Ctrl+Shift qualify, but
    /// Ctrl+Alt+Shift does not.
    /// </summary>
    public static bool IsCreatingLink(this MouseEventData eventData)
    {
        var modifiers = eventData.ModifierKeys;
        return modifiers == ModifierKeys.Ctrl
               || modifiers == (ModifierKeys.Ctrl | ModifierKeys.Alt)
               || modifiers == (ModifierKeys.Ctrl | ModifierKeys.Shift);
    }

    /// <summary>
    /// Opposite corners share a diagonal cursor and opposite edges share an axis cursor. Any
    /// unlisted part keeps the Arrow default.
    /// </summary>
    public static SkiaCursorType GetCursorFromPartHit(this ShapePartHit partResized)
    {
        var cursor = SkiaCursorType.Arrow;
        switch (partResized)
        {
            case ShapePartHit.BottomRightCorner:
            case ShapePartHit.TopLeftCorner:
                cursor = SkiaCursorType.ResizeDiagonalLeft;
                break;
            case ShapePartHit.TopRightCorner:
            case ShapePartHit.BottomLeftCorner:
                cursor = SkiaCursorType.ResizeDiagonalRight;
                break;
            case ShapePartHit.Right:
            case ShapePartHit.Left:
                cursor = SkiaCursorType.ResizeHorizontal;
                break;
            case ShapePartHit.Top:
            case ShapePartHit.Bottom:
                cursor = SkiaCursorType.ResizeVertical;
                break;
            case ShapePartHit.ControlPoint:
                cursor = SkiaCursorType.Hand;
                break;
        }
        return cursor;
    }
}
