/*
 * Connects a filter button group to search panel filters. The filter flyout gets one menu item per
 * column, each opening a FilterControl bound to that column's filter, and the manage view model is
 * refreshed whenever the manage flyout opens. Attach hooks the group's flyout events and sets the
 * filter flyout's items generator, Detach undoes both, and Dispose just detaches. Each generated
 * item registers an Applied handler and a submenu-open subscription, tracked in two lists so that
 * CleanupMenuHooks can drop them when the flyout reopens, closes or is detached. Applying any
 * filter hides the filter flyout through the supplied safeInvoke callback.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using Pelberia.Controls.ViewModels;
using Pelberia.Editor.View.Abstraction;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Themes.Avalonia.Controls;

namespace Pelberia.Editor.View.Controls.SearchPanelFilters {
    /// <summary>
    /// Binds <see cref="SearchPanelFilterButtonGroup"/> (filter + manage flyouts) to search panel filter view models.
    /// </summary>
    public sealed class SearchPanelFilterFlyoutCoordinator : IDisposable {
        private readonly ISearchPanelFilterColumnProvider _columnProvider;
        private readonly Func<SearchPanelFilterManageViewModel> _getManageViewModel;
        private readonly Action<Action> _safeInvoke;
        /// <summary>
        /// Pairs each filter with the exact delegate added to its Applied event, so that the same
        /// delegate can be removed later.
        /// </summary>
        private readonly List<(PropertyFilterViewModel Filter, EventHandler Handler)> _appliedHandlers = new();
        /// <summary>
        /// Subscriptions to each generated item's IsSubMenuOpen; they live until the next cleanup.
        /// </summary>
        private readonly List<IDisposable> _menuSubscriptions = new();

        private SearchPanelFilterButtonGroup _buttonGroup;
        private CustomMenuFlyout _filterFlyout;

        public SearchPanelFilterFlyoutCoordinator(ISearchPanelFilterColumnProvider columnProvider,
            Func<SearchPanelFilterManageViewModel> getManageViewModel,
            Action<Action> safeInvoke) {
            _columnProvider = columnProvider ?? throw new ArgumentNullException(nameof(columnProvider));
            _getManageViewModel = getManageViewModel ?? throw new ArgumentNullException(nameof(getManageViewModel));
            _safeInvoke = safeInvoke ?? throw new ArgumentNullException(nameof(safeInvoke));
        }

        public void Attach(SearchPanelFilterButtonGroup buttonGroup) {
            // Detaching first lets Attach be called again, even with the same group, without
            // doubling the event handlers.
            Detach();

            _buttonGroup = buttonGroup ?? throw new ArgumentNullException(nameof(buttonGroup));
            _buttonGroup.FilterFlyoutOpening += OnFilterFlyoutOpening;
            _buttonGroup.FilterFlyoutClosed += OnFilterFlyoutClosed;
            _buttonGroup.ManageFlyoutOpening += OnManageFlyoutOpening;

            // If the FilterButton has no CustomMenuFlyout, the events stay hooked and
            // OnFilterFlyoutOpening can still configure the flyout that raises it.
            if (!TryGetFilterMenuFlyout(out CustomMenuFlyout flyout)) {
                return;
            }

            ConfigureFilterMenuFlyout(flyout);
        }

        public void Detach() {
            if (_buttonGroup != null) {
                // The generator is cleared while _buttonGroup is still set, because
                // TryGetFilterMenuFlyout needs the group to find the flyout.
                ClearFilterMenuFlyoutGenerator();

                _buttonGroup.FilterFlyoutOpening -= OnFilterFlyoutOpening;
                _buttonGroup.FilterFlyoutClosed -= OnFilterFlyoutClosed;
                _buttonGroup.ManageFlyoutOpening -= OnManageFlyoutOpening;

                _buttonGroup = null;
            }

            CleanupMenuHooks();
            _filterFlyout = null;
        }

        public void Dispose() {
            Detach();
        }

        private void OnFilterFlyoutOpening(object? sender, EventArgs e) {
            if (sender is not CustomMenuFlyout flyout) {
                return;
            }

            // The hooks of the previously generated items are dropped before reconfiguring, so
            // handlers do not pile up on filters from earlier openings.
            CleanupMenuHooks();
            ConfigureFilterMenuFlyout(flyout);
        }

        private bool TryGetFilterMenuFlyout(out CustomMenuFlyout flyout) {
            // Finds the flyout through the control named FilterButton; the result is false when no
            // group is attached, the button is missing or its flyout is of another type.
            FlyoutBase flyoutBase = _buttonGroup?.FindControl<ImageButton>("FilterButton")?.Flyout;
            flyout = flyoutBase as CustomMenuFlyout;
            return flyout != null;
        }

        private void ConfigureFilterMenuFlyout(CustomMenuFlyout flyout) {
            _filterFlyout = flyout;
            // Items come from CreateSearchPanelFilterMenuItems, and each call builds fresh
            // controls and fresh hooks.
            flyout.ItemsGenerator = CreateSearchPanelFilterMenuItems;
        }

        private void ClearFilterMenuFlyoutGenerator() {
            if (TryGetFilterMenuFlyout(out CustomMenuFlyout flyout)) {
                flyout.ItemsGenerator = null;
            }
        }

        private void OnFilterFlyoutClosed(object? sender, EventArgs e) {
            CleanupMenuHooks();
        }

        private void OnManageFlyoutOpening(object? sender, EventArgs e) {
            SearchPanelFilterManageViewModel manageViewModel = _getManageViewModel();
            // Does nothing when no manage view model is available or the coordinator has been
            // detached.
            if (manageViewModel == null || _buttonGroup == null) {
                return;
            }

            // Gives the manage view model a way to close its own flyout before its contents are
            // refreshed.
            manageViewModel.CloseManageMenu = _buttonGroup.CloseManageFlyout;
            manageViewModel.Refresh();
        }

        private List<MenuItem> CreateSearchPanelFilterMenuItems() {
            List<MenuItem> items = new();
            // Each column yields one item, with the column header as its header and a
            // FilterControl bound to the column's filter as its popup content.
            foreach (SearchPanelFilterColumnItem column in _columnProvider.GetSearchPanelFilterColumnItems()) {
                PropertyFilterViewModel filter = column.Filter;

                MenuItem item = new() {
                    Header = column.Header
                };

                item.Classes.Add("CustomPopupContent");
                MenuItemPopupBehavior.SetPopupPlacementMode(item, PlacementMode.RightEdgeAlignedTop);

                MenuItem menuItem = item;
                FilterControl filterControl = new() { DataContext = filter, Focusable = true };
                MenuItemPopupBehavior.SetCustomPopupContent(menuItem, filterControl);
                // A single placeholder child makes this a submenu item so that IsSubMenuOpen can
                // change; its header says it is never visible.
                menuItem.ItemsSource = new List<object>() {
                    new MenuItem {
                        Header = "Dummy item never visible"
                    }
                };

                // The delegate is kept in a local so that the same instance is added here and
                // recorded for removal.
                EventHandler appliedHandler = OnSearchPanelFilterApplied;
                filter.Applied += appliedHandler;
                _appliedHandlers.Add((filter, appliedHandler));

                _menuSubscriptions.Add(menuItem.GetObservable(MenuItem.IsSubMenuOpenProperty)
                    .Subscribe(isOpen => {
                        if (isOpen) {
                            // Filter values are refreshed each time the submenu opens, not when
                            // the item is built.
                            filter.UpdateValues();
                        }
                    }));

                items.Add(menuItem);
            }

            return items;
        }

        private void OnSearchPanelFilterApplied(object? sender, EventArgs e) {
            // Hiding goes through the callback given at construction; the null-conditional covers
            // a flyout already cleared by Detach.
            _safeInvoke(() => _filterFlyout?.Hide());
        }

        /// <summary>
        /// Both lists are cleared after unhooking, so a second call does nothing.
        /// </summary>
        private void CleanupMenuHooks() {
            foreach (IDisposable subscription in _menuSubscriptions) {
                subscription.Dispose();
            }

            _menuSubscriptions.Clear();

            foreach ((PropertyFilterViewModel filter, EventHandler handler) in _appliedHandlers) {
                filter.Applied -= handler;
            }

            _appliedHandlers.Clear();
        }
    }
}
