/*
 * Helpers that find the menu item for a visual, the menu that owns an item, and every menu item
 * beneath a menu or an item. The descendant walks are lazy and depth-first, yielding each item
 * before its children, and they skip entries in Items that are not MenuItem instances, along with
 * anything beneath them.
 */
using System.Collections.Generic;
using System.Linq;
using Avalonia.Controls;
using Avalonia.LogicalTree;
using Avalonia.VisualTree;

namespace Pelberia.Editor.View;

public static class MenuItemExtensions
{
    public static MenuItem GetMenuItem(this global::Avalonia.Visual item)
    {
        if (item == null)
        {
            return null;
        }

        // includeSelf lets a MenuItem find itself; the result is null when no MenuItem ancestor
        // exists.
        return item.FindAncestorOfType<MenuItem>(includeSelf: true);;
    }

    public static MenuBase GetTopLevelMenu(this MenuItem item)
    {
        if (item == null)
        {
            return null;
        }

        // Searches the logical tree rather than the visual tree for the owning menu; null input
        // gives null.
        return item.FindLogicalAncestorOfType<MenuBase>();
    }

    public static IEnumerable<MenuItem> GetAllDescendantMenuItems(this MenuBase menu)
    {
        foreach (var item in menu.Items.OfType<MenuItem>())
        {
            yield return item;
    
            // Recursively get descendants of this item
            foreach (var descendant in item.GetAllDescendantMenuItems())
            {
                yield return descendant;
            }
        }
    }

    public static IEnumerable<MenuItem> GetAllDescendantMenuItems(this MenuItem item)
    {
        // Iterate through child items
        foreach (var childItem in item.Items.OfType<MenuItem>())
        {
            yield return childItem;
    
            // Recursively get descendants of this item
            foreach (var descendant in childItem.GetAllDescendantMenuItems())
            {
                yield return descendant;
            }
        }
    }
}
