/*
 * Builds Avalonia context menus from lists of ContextMenuItemViewModel and keeps them in step with
 * those lists. PopulateContextMenu turns each view model into exactly one entry, a separator or a
 * configured MenuItem, in an ObservableCollection that becomes the menu's ItemsSource; AddMenuItem
 * recurses into children with the same scheme. When a source list raises CollectionChanged,
 * OnMenuItemsChanged replays removes, resets and adds on the mirrored collection. This relies on
 * position i in the source matching position i in the mirror. Items with a custom popup contract
 * get a view resolved from the DI container, and on macOS a detach handler closes the popups
 * hosting those views.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.LogicalTree;
using Avalonia.VisualTree;
using Pelberia.Client;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Interfaces;

namespace Pelberia.Editor.View.Services;

internal class ContextMenuService : IContextMenuService
{
    private readonly IDependencyInjectionContainer _diContainer;

    public ContextMenuService(IDependencyInjectionContainer dependencyInjectionContainer)
    {
        _diContainer = dependencyInjectionContainer;
    }

    public ContextMenu CreateContextMenuWithCustomViews(IEnumerable<ContextMenuItemViewModel> menuItems)
    {
        ContextMenu contextMenu = new(new ContextMenuWithCustomViewsMenuInteractionHandler());
        PopulateContextMenu(contextMenu, menuItems, _diContainer);
        if (PlatformHelper.IsOsx)
        {
            contextMenu.DetachedFromVisualTree += ContextMenu_DetachedFromVisualTree;
        }
        return contextMenu;

        void ContextMenu_DetachedFromVisualTree(object sender, VisualTreeAttachmentEventArgs e)
        {
            // Workaround not closing popups on OSX/Avalonia
            ContextMenu contextMenu = (ContextMenu)sender;
            // Custom popup content can sit at any depth, so every nested MenuItem is visited, and
            // the first Popup among the content's logical ancestors is closed.
            foreach (MenuItem item in GetAllMenuItems(contextMenu.Items.OfType<MenuItem>()))
            {
                Control customPopupContent = item.GetValue(Pelberia.Themes.Avalonia.Controls.MenuItemPopupBehavior.CustomPopupContentProperty);
                if (customPopupContent != null)
                {
                    customPopupContent.GetLogicalAncestors().OfType<global::Avalonia.Controls.Primitives.Popup>().FirstOrDefault()?.Close();
                }
            }
        }

        List<MenuItem> GetAllMenuItems(IEnumerable<MenuItem> initialItems)
        {
            // Flattens a level and then each item's subtree: top items A and B, where A has child
            // A1, give [A, B, A1]. For a custom popup item, mi.Items holds only its placeholder
            // child.
            return [.. initialItems.Concat(initialItems.SelectMany(mi => GetAllMenuItems(mi.Items.OfType<MenuItem>())))];
        }
    }

    /// <summary>
    /// Static so other code can fill an existing ContextMenu. The instance method calls it with its
    /// own container.
    /// </summary>
    public static void PopulateContextMenu(ContextMenu contextMenu, IEnumerable<ContextMenuItemViewModel> menuItems,
        IDependencyInjectionContainer diContainer)
    {
        ObservableCollection<object> menuSource = [];
        foreach (ContextMenuItemViewModel menuItem in menuItems)
        {
            AddMenuItem(menuItem, menuSource, diContainer);
        }
        // Subscribes only after the initial fill, so later source changes are applied to a mirror
        // that already matches the source.
        OnMenuItemsChanged(menuItems, menuSource, diContainer);

        contextMenu.ItemsSource = menuSource;
    }

    /// <summary>
    /// Only sources that implement INotifyCollectionChanged are tracked. Any other enumerable is
    /// read once and the menu keeps that snapshot. The handler updates the mirror in place, which
    /// is why the one-entry-per-view-model rule matters.
    /// </summary>
    private static void OnMenuItemsChanged(IEnumerable<ContextMenuItemViewModel> menuItems, ObservableCollection<object> menuSource,
        IDependencyInjectionContainer diContainer)
    {
        if (menuItems is INotifyCollectionChanged observableCollection)
        {
            observableCollection.CollectionChanged += (object s, NotifyCollectionChangedEventArgs e) =>
            {
                if (e.Action is NotifyCollectionChangedAction.Remove)
                {
                    // Later entries shift down after each removal, so the same index is removed
                    // Count times. For example, OldStartingIndex 2 with 3 old items in a mirror of
                    // 6 passes the check (2 + 3 <= 6) and removes positions 2, 3 and 4 of the
                    // original order.
                    if (e.OldStartingIndex >= 0 && e.OldStartingIndex + e.OldItems.Count <= menuSource.Count)
                    {
                        for (int i = 0; i < e.OldItems.Count; i++)
                        {
                            menuSource.RemoveAt(e.OldStartingIndex);
                        }
                    }
                    else
                    {
                        foreach (object item in e.OldItems)
                        {
                            // Without a usable index, items are matched by Tag. Removing a splitter
                            // finds nothing, so its separator stays, and the Remove call receives null.
                            menuSource.Remove(menuSource.OfType<MenuItem>().FirstOrDefault(mi => mi.Tag == item));
                        }
                    }
                }
                if (e.Action is NotifyCollectionChangedAction.Reset)
                {
                    // Empties the mirror entirely.
                    menuSource.Clear();
                }
                // Added items are inserted at the index the source used, or appended when none is given.
                // Replace and Move actions are not mirrored.
                if (e.Action is NotifyCollectionChangedAction.Add)
                {
                    int index = e.NewStartingIndex;
                    foreach (ContextMenuItemViewModel newItemViewModel in e.NewItems.OfType<ContextMenuItemViewModel>())
                    {
                        // An index below zero, or one at or past the end (for example -1 when the
                        // source gives none, or Count), falls back to appending. Otherwise the
                        // index is advanced after each insert, so several new items keep their
                        // relative order.
                        if (index < 0 || index >= menuSource.Count)
                        {
                            AddMenuItem(newItemViewModel, menuSource, diContainer);
                        }
                        else
                        {
                            // The new entry is built in a throwaway collection so that
                            // AddMenuItem's separator-or-MenuItem logic is reused. Its single
                            // result is then inserted at the wanted position.
                            ObservableCollection<object> created = [];
                            AddMenuItem(newItemViewModel, created, diContainer);
                            menuSource.Insert(index++, created[0]);
                        }
                    }
                }
            };
        }
    }

    /// <summary>
    /// Splitters become separators. Every other item gets a MenuItem tagged with its view model;
    /// removal looks up the tag when the source gives no index.
    /// </summary>
    private static void AddMenuItem(ContextMenuItemViewModel menuItemViewModel,
        ObservableCollection<object> parent, IDependencyInjectionContainer diContainer)
    {
        if (menuItemViewModel.IsSplitter)
        {
            parent.Add(ContextMenuServiceExtensions.CreateSeparator());
            return;
        }
        MenuItem menuItem = ContextMenuServiceExtensions.CreateMenuItem(menuItemViewModel)
            .SetHeader(menuItemViewModel)
            .SetIcon(menuItemViewModel)
            .SetTag(menuItemViewModel)
            .SetBackground(menuItemViewModel)
            .SetForeground(menuItemViewModel)
            .SetCommand(menuItemViewModel)
            .SetInputGestureString(menuItemViewModel)
            .BindIsEnabled(menuItemViewModel);

        // Custom content takes precedence over Children. The contract picks the registered view,
        // which must be a Control or the cast throws. It is stored on the attached property read
        // by the detach handler and the theme, and the single placeholder child gives the item a
        // non-empty item list.
        if (menuItemViewModel.CustomPopupContentContract != null)
        {
            Control control = (Control)diContainer.GetService<IViewOfMenuItemWithCustomView>(menuItemViewModel.CustomPopupContentContract);
            menuItem.SetValue(Pelberia.Themes.Avalonia.Controls.MenuItemPopupBehavior.CustomPopupContentProperty, control);
            menuItem.Classes.Add("CustomPopupContent");
            menuItem.ItemsSource = new List<object>() { new MenuItem() { Header = "Dummy item never visible" } };
        }
        else if (menuItemViewModel.Children != null)
        {
            // Children get their own mirrored collection and subscription, so nested submenus
            // follow changes to their own lists independently.
            ObservableCollection<object> menuSource = [];
            foreach (ContextMenuItemViewModel childMenuItemViewModel in menuItemViewModel.Children)
            {
                AddMenuItem(childMenuItemViewModel, menuSource, diContainer);
            }
            OnMenuItemsChanged(menuItemViewModel.Children, menuSource, diContainer);
            menuItem.ItemsSource = menuSource;
        }

        if (menuItemViewModel is IContextMenuDataContext menuItemWithDataContext)
        {
            menuItem.DataContext = menuItemWithDataContext.GetDataContext();
        }

        // The item is added only after it is fully configured, so the mirror never holds a
        // half-built entry.
        parent.Add(menuItem);
    }
}
