/*
 * Keeps an AutoCompleteBox usable when its dropdown is a menu of MenuItems. On attach it installs
 * a text selector that returns the typed search term unchanged. It also waits for the first
 * template application to find the MenuItem and TextBox parts. It then registers two app-wide
 * MenuItem class handlers, filtered to items logically inside the associated box. Focus landing on
 * a menu item is sent back to the search box. A pointer release on a submenu-owning item is
 * swallowed unless the previously released item also had a submenu. OnDetached and Dispose remove
 * both handlers by disposing the shared CompositeDisposable.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using ReactiveUI;
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Pelberia.Controls.Behaviors
{

    public class AutoCompleteBoxMenuSupportBehavior : BehaviorBase<AutoCompleteBox>, IDisposable
    {
        private MenuItem _menuItem;
        private TextBox _searchBox;
        private MenuItem _prevMenuItem;
        private CompositeDisposable _disposables;

        public AutoCompleteBoxMenuSupportBehavior(AutoCompleteBox autoCompleteBox)
            : base(autoCompleteBox)
        {
        }

        public void Dispose()
        {
            OnDetached();
        }

        protected override void OnAttached()
        {
            // Whatever item is picked, the box text stays equal to the search term.
            AssociatedObject.TextSelector = CustomFilter;
            // Take(1) means only the first TemplateApplied is handled, so the parts found then
            // stay in the fields for the behavior's lifetime.
            Observable
                .FromEventPattern<Avalonia.Controls.Primitives.TemplateAppliedEventArgs>(AssociatedObject, nameof(AssociatedObject.TemplateApplied))
                .Take(1)
                .Subscribe(v => OnAutoCompleteTemplateApplied(v.Sender, v.EventArgs));
        }

        protected override void OnDetached()
        {
            if (_disposables != null)
            {
                _disposables.Dispose();
                _disposables = null;
            }
        }

        private void OnAutoCompleteTemplateApplied(object sender, Avalonia.Controls.Primitives.TemplateAppliedEventArgs e)
        {
            _menuItem = e.NameScope.Find("PART_SelectingItemsControl") as MenuItem;
            _searchBox = e.NameScope.Find("PART_TextBox") as TextBox;

            _disposables = new CompositeDisposable()
            {
                MenuItem.GotFocusEvent.AddClassHandler<MenuItem>(
                    (x, _) =>
                    {
                        // Class handlers fire for every MenuItem in the application, so items
                        // outside this box are ignored.
                        if (!IsLogicalDescendantOfAssociatedObject(x))
                            return;
                        _searchBox.Focus();
                    },
                    RoutingStrategies.Bubble),
                MenuItem.PointerReleasedEvent.AddClassHandler<MenuItem>(
                    (x, pointerReleasedEventArgs) =>
                    {
                        if (!IsLogicalDescendantOfAssociatedObject(x))
                            return;
                        // When this branch runs, HasSubMenu is already true, so the release is
                        // marked handled. Releasing a submenu item right after another submenu
                        // item is not swallowed, and neither is a release on the template's own
                        // MenuItem part.
                        if (x != _menuItem && x.HasSubMenu && _prevMenuItem?.HasSubMenu != true)
                        {
                            pointerReleasedEventArgs.Handled = x.HasSubMenu;
                        }
                        // Every release inside the box is recorded, whether or not it was handled.
                        _prevMenuItem = x;
                    },
                    RoutingStrategies.Bubble)
            };
        }

        private static string CustomFilter(string searchTerm, object b)
        {
            return searchTerm;
        }

        private bool IsLogicalDescendantOfAssociatedObject(Control control)
        {
            // GetLogicalAncestors starts at the parent, so the associated box itself does not
            // count as its own descendant.
            return control
                .GetLogicalAncestors()
                .Any(c => c == AssociatedObject);
        }
    }
}
