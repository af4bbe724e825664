/*
 * Keeps a TabControl from staying on a tab that has become hidden or disabled. OnAttached watches
 * ItemCount and, on every emission, rebuilds one subscription per item. When the current
 * SelectedItem loses IsVisible or IsEnabled, the behavior picks another tab through
 * FindSuitableTabItem using SelectionOrder. With SwitchWhenItemsChange set, a change in the item
 * count also triggers that choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Avalonia.Controls;
using Avalonia.Xaml.Interactivity;
using ReactiveUI;

namespace Pelberia.Themes.Avalonia.Controls.TabControlBehaviors
{
    public class SwitchToTabItemWhenTabItemDisabledOrNotVisibleBehavior : Behavior<TabControl>
    {
        private CompositeDisposable _compositeDisposable;
        private CompositeDisposable _compositeDisposableItems;

        public TabSwitchSelectionOrder SelectionOrder
        {
            get;
            set;
        }

        public bool SwitchWhenItemsChange
        {
            get;
            set;
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            _compositeDisposable?.Dispose();
            _compositeDisposable = new CompositeDisposable();

            var tabControl = AssociatedObject;
            if (tabControl == null)
            {
                return;
            }

            // WhenAny also reports the current value on subscribe, so the item subscriptions are
            // built once at attach and again whenever ItemCount changes.
            tabControl.WhenAny(o => o.ItemCount, o => o.Sender.Items)
                .Where(o => o is not null)
                .Select(o => o.OfType<Control>())
                .Subscribe(controls =>
                {
                    if (SwitchWhenItemsChange)
                    {
                        FindAndSetSuitableTabControl();
                    }

                    AddChildItemSubscription(controls);
                })
                .DisposeWith(_compositeDisposable);
        }

        private void AddChildItemSubscription(IEnumerable<Control> o)
        {
            // The previous per-item subscriptions are disposed first, so items removed from the
            // control stop triggering switches.
            _compositeDisposableItems?.Dispose();
            _compositeDisposableItems = new CompositeDisposable();

            foreach (var tabItem in o)
            {
                if (tabItem is null)
                {
                    continue;
                }

                // Visibility and enabled state are combined. The event passes only when this item
                // is selected and one of them is false, which also fires at once if the selected
                // item is already hidden or disabled.
                tabItem
                    .WhenAny(d => d.IsVisible, d => d.IsEnabled,
                        (i1, i2) => new
                        {
                            Sender = i1.Sender ?? i2.Sender,
                            ShouldBeVisible = i1.Value && i2.Value
                        })
                    .Where(d => Equals(d.Sender, AssociatedObject?.SelectedItem) && !d.ShouldBeVisible)
                    .Subscribe(_ => { FindAndSetSuitableTabControl(); })
                    .DisposeWith(_compositeDisposableItems);
            }
        }

        private void FindAndSetSuitableTabControl()
        {
            if (AssociatedObject == null)
            {
                return;
            }

            var itemToSelect = AssociatedObject.FindSuitableTabItem(SelectionOrder);
            // With no candidate the selection is left unchanged.
            if (itemToSelect == null)
            {
                return;
            }

            AssociatedObject.SelectedItem = itemToSelect;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            _compositeDisposableItems?.Dispose();
            _compositeDisposableItems = null;

            _compositeDisposable?.Dispose();
            _compositeDisposable = null;
        }
    }
}
