using global::Avalonia.Controls;
using Pelberia.Client.Skia.Interfaces;

namespace Pelberia.Client.Controls.Avalonia.ViewHosts;

/// <summary>
/// All contextual menu for Skia view panels.
/// </summary>
public interface ISkiaContextMenuProvider
{
    /// <summary>
    /// Gets the root Grid control that presents Skia view panel control.
    /// </summary>
    Grid SkiaViewPresenterFrame { get; }
    
    /// <summary>
    /// Returns the contextual menu control for left &amp; right mouse button click.
    /// </summary>
    /// <param name="rightClickData">The mouse data of mouse click.</param>
    /// <param name="itemHit">The item (if any) hit by mouse click position.</param>
    /// <returns>The menu Control object or null if not.</returns>
    Task<Control?> GetMenuControl(MouseEventData rightClickData, object? itemHit);

    /// <summary>
    /// Returns true if the context menu control can be opened based on current mouse data for left click.
    /// </summary>
    /// <param name="rightClickData">The mouse data of mouse click.</param>
    /// <param name="itemHit">The item (if any) hit by mouse click position.</param>
    /// <returns>True if context menu can be opened, else false.</returns>
    bool ShouldOpenMenuOnLeftClick(MouseEventData rightClickData, out object? itemHit);

    /// <summary>
    /// Returns true if the context menu control can be opened based on current mouse data for right click.
    /// </summary>
    /// <param name="rightClickData">The mouse data of mouse click.</param>
    /// <param name="itemHit">The item (if any) hit by mouse click position.</param>
    /// <returns>True if context menu can be opened, else false.</returns>
    bool ShouldOpenMenuOnRightClick(MouseEventData rightClickData, out object? itemHit);

    /// <summary>
    ///     Called before the menu popup is opened from left or right mouse click. This override allows custom setting of the menu data
    ///     context prior or current mouse data.
    /// </summary>
    /// <param name="rightClickData">The mouse data of mouse click.</param>
    /// <param name="itemHit">The item (if any) hit by mouse click position.</param>
    void OnContextMenuOpening(MouseEventData rightClickData, object? itemHit);
}
