/*
 * Returns the nearest logical ancestor of type T of the control a popup is placed against, or null
 * when the popup or its placement target is missing.
 */
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.LogicalTree;

namespace Pelberia.Editor.View;

public static class PopupExtensions
{
    public static T GetClickedControl<T>(this Popup @this) where T : class
    {
        if (@this == null)
        {
            return default(T);
        }

        // Retrieve the control that triggered the popup
        var placementTarget = @this.PlacementTarget;
    
        if (placementTarget == null)
        {
            return default(T);
        }

        return placementTarget.FindLogicalAncestorOfType<T>();
    }
}
