/*
 * Keeps Avalonia's default menu pointer handling from acting on menu items that host custom popup
 * content, set through MenuItemPopupBehavior or the CustomPopupContent class. PointerMoved drops
 * events over a FilterControl or over such an item before the base handler sees them.
 * PointerEntered finds the item under the pointer and, when another item in the same menu has such
 * a submenu open, waits MenuShowDelay before calling the base handler. The static helpers walk the
 * ancestor visuals and the parent menu's Items tree to make these checks.
 */
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Platform;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.LogicalTree;
using Avalonia.VisualTree;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Themes.Avalonia.Controls;

public class CustomPopupContentMenuInteractionHandler : DefaultMenuInteractionHandler
{
    public CustomPopupContentMenuInteractionHandler() : base(true) { }

    protected override void PointerMoved(object sender, PointerEventArgs e)
    {
        if (IsOverCustomPopupContent(e))
            return;

        base.PointerMoved(sender, e);
    }

    protected override void PointerEntered(object sender, RoutedEventArgs e)
    {
        // Passing true makes the search start at the source itself, so entering a MenuItem
        // directly finds that item.
        var item = (e.Source as Visual)?.FindAncestorOfType<MenuItem>(true);

        if (item?.Parent != null && !item.IsTopLevel && MenuHasCustomPopupContentOpen(item))
        {
            // IsPointerOver is checked again when the delay ends, so a pointer that only crosses
            // the item on its way elsewhere does not reach the base handler.
            DelayRun(() => { if (item.IsPointerOver) base.PointerEntered(sender, e); },
                MenuShowDelay);
            return;
        }

        base.PointerEntered(sender, e);
    }

    /// <summary>
    /// Detects whether the pointer is over content that belongs to a custom popup
    /// (e.g. filter controls). Checked before base.PointerMoved so the event
    /// can be intercepted.
    /// </summary>
    private static bool IsOverCustomPopupContent(PointerEventArgs e)
    {
        var pointerPos = e.GetCurrentPoint(null).Position;
        var source = e.Source as Visual;

        // A null or non-Visual source walks an empty sequence and returns false.
        foreach (var ancestor in source?.GetSelfAndVisualAncestors().OfType<Visual>()
                     ?? Array.Empty<Visual>())
        {
            if (ancestor is FilterControl)
                return true;

            if (ancestor is MenuItem mi
                && MenuItemPopupBehavior.GetCustomPopupContent(mi) != null)
            {
                if (ancestor.GetTransformedBounds() is { } bounds
                    && bounds.Contains(pointerPos))
                    return true;

                // A held left button counts as over the item even outside its bounds, so a drag
                // that leaves the item is still intercepted.
                if (e.GetCurrentPoint(ancestor).Properties.IsLeftButtonPressed)
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Checks whether any descendant of the parent menu currently has a
    /// CustomPopupContent designated menu item with an open submenu.
    /// </summary>
    private static bool MenuHasCustomPopupContentOpen(MenuItem item)
    {
        var parentMenu = item.FindLogicalAncestorOfType<MenuBase>();
        if (parentMenu == null) return false;

        return GetAllDescendantMenuItems(parentMenu).Any(mi =>
            mi.IsSubMenuOpen && HasCustomPopupContent(mi));
    }

    /// <summary>
    /// Either marker is enough here, while IsOverCustomPopupContent checks only the attached
    /// property.
    /// </summary>
    private static bool HasCustomPopupContent(MenuItem menuItem) =>
        menuItem.Classes.Contains("CustomPopupContent")
        || MenuItemPopupBehavior.GetCustomPopupContent(menuItem) != null;

    private static IEnumerable<MenuItem> GetAllDescendantMenuItems(MenuBase menu)
    {
        // Only Items entries that are MenuItem instances are visited, depth first, each parent
        // before its children.
        foreach (var item in menu.Items.OfType<MenuItem>())
        {
            yield return item;
            foreach (var child in GetAllDescendantMenuItems(item))
                yield return child;
        }
    }

    private static IEnumerable<MenuItem> GetAllDescendantMenuItems(MenuItem item)
    {
        foreach (var childItem in item.Items.OfType<MenuItem>())
        {
            yield return childItem;
            foreach (var child in GetAllDescendantMenuItems(childItem))
                yield return child;
        }
    }
}
