/*
 * Menu interaction handler that keeps submenus hosting custom views open while the pointer works
 * inside them. Pointer moves inside such a view, or made while the left button is held over it,
 * skip the base handling. Entering a submenu item while a custom-content submenu is open is
 * delayed by MenuShowDelay, and the entry is handled only if the pointer is still over that item.
 * All other cases fall through to DefaultMenuInteractionHandler.
 */
using System.Linq;
using System.Reactive.Disposables;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Platform;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Interfaces;

namespace Pelberia.Editor.View;

public class ContextMenuWithCustomViewsMenuInteractionHandler : DefaultMenuInteractionHandler
{
    
    public ContextMenuWithCustomViewsMenuInteractionHandler() : base(true)
    {
    }

    protected override void PointerMoved(object sender, PointerEventArgs e)
    {
        var src = e.Source as Visual;
        // Searches the source and its visual ancestors for the nearest host of a custom view.
        var viewOfMenuItemWithCustomView = src?.GetSelfAndVisualAncestors()
            .FirstOrDefault(v => v is IViewOfMenuItemWithCustomView);
        
        
        var sourceControl = viewOfMenuItemWithCustomView;
        // With a null relative target the position is taken in top-level coordinates, the same
        // space the transformed bounds below use.
        var point = e.GetCurrentPoint(null);

        if (sourceControl != null &&
            (sourceControl.GetTransformedBounds()?.Contains(point.Position) == true ||
             e.GetCurrentPoint(sourceControl).Properties.IsLeftButtonPressed))
        {
            // Do nothing as it has been clicked or the left button is pressed
            return;
        }
        
        base.PointerMoved(sender, e);
    }

    protected override void PointerEntered(object sender, RoutedEventArgs e)
    {
        var lastOpenedItem = MenuItemExtensions.GetMenuItem(e.Source as Visual);

        // Check if the item is a submenu
        if (lastOpenedItem?.Parent != null && !lastOpenedItem.IsTopLevel  && GetMenuHasItemWithCustomContentOpened(lastOpenedItem))
        {
            // Run the delayed action only if any MenuItem has a custom content opened
            DelayRun(() =>
            {
                if (lastOpenedItem.IsPointerOver)
                {
                    base.PointerEntered(sender, e);
                }
            }, MenuShowDelay);
        }
        else
        {
            // Regular behavior
            base.PointerEntered(sender, e);
        }
    }

    /// <summary>
    /// True when any menu item under the top-level menu has its submenu open and is tagged with a
    /// view model that carries custom popup content.
    /// </summary>
    private bool GetMenuHasItemWithCustomContentOpened(MenuItem? item)
    {
        return item.GetTopLevelMenu().GetAllDescendantMenuItems().Any(mi =>
            mi is { IsSubMenuOpen: true } && mi.Tag is ContextMenuItemViewModel { CustomPopupContentContract: { } });
    }
}
