/*
 * Extension for a ListBox whose item containers differ in height, keeping the selected item
 * scrolled into view after each selection change. The list box's height is bound to its parent's
 * bounds. A SelectionChanged handler then checks, in a callback given to InvokeAfterLayoutUpdated,
 * whether the selected container is unrealized or crosses the panel's top or bottom edge. In those
 * cases it invalidates a virtualizing panel's measure and hands over to a second pass. The second
 * pass repeats the check in another callback and moves the scroll offset, treating Offset.Y as an
 * item index.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Threading;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Linq;

namespace Pelberia.Controls
{
    public static class ListBoxHack
    {



        public static void FixScrollToSelectedItemWhenItemsWithNonUniformHeight(this ListBox listbox)
        {
            System.CommonContract.Requires<System.ArgumentNullException>(listbox.Parent != null);
            // The list box's Height is bound to the parent's Bounds height and follows every
            // change of those bounds.
            listbox.Bind(ListBox.HeightProperty, listbox.Parent.GetObservable(ListBox.BoundsProperty).Select(b => b.Height));
            // The handler is added on each call, so calling this twice on one list box runs the
            // check twice per selection.
            listbox.SelectionChanged += Listbox_SelectionChangedEnsureItemIsVisible;
        }

        private static void Listbox_SelectionChangedEnsureItemIsVisible(object sender, Avalonia.Controls.SelectionChangedEventArgs e)
        {
            var lb = sender as ListBox;
            var panel = lb.Presenter?.Panel;
            // Panels with fewer than two children and an empty selection are skipped.
            if (panel != null && panel.Children.Count >= 2 && lb.SelectedIndex >= 0)
            {
                panel.InvokeAfterLayoutUpdated(() =>
                {
                    // The index is read again inside the callback because the selection can change
                    // or clear before the callback runs.
                    var si = lb.SelectedIndex;
                    if (si < 0)
                        return;

                    var item = lb.ItemContainerGenerator.ContainerFromIndex(si);
                    var sc = lb.Scroll;
                    var so = sc.Offset;

                    // Set when the selected container is missing or crosses either edge of the
                    // panel; a container that fits leaves the scroll position untouched.
                    bool ensureVisibleFull = false;

                    // is not realized, so virtulization is just not refreshed value! need invalidated
                    if (item == null)
                    {
                        ensureVisibleFull = true;
                    }
                    // when item is below edge
                    else if (item.Bounds.Bottom > panel.Bounds.Height + 1)
                    {
                        // The one-pixel slack keeps a bottom that only touches the panel edge from
                        // counting as hidden.
                        ensureVisibleFull = true;
                    }
                    // when item is above edge
                    else if (item.Bounds.Top < 0)
                    {
                        ensureVisibleFull = true;
                    }

                    if (ensureVisibleFull)
                    {
                        // need ensure panel fully generate items!
                        (panel as VirtualizingPanel)?.InvalidateMeasure();

                        // The second pass makes its own checks in a new callback, because the
                        // invalidated panel may place its containers differently.
                        EnsureAgainListBoxSelectionIsFullyVisible(lb);
                    }
                });
            }
        }

        private static void EnsureAgainListBoxSelectionIsFullyVisible(object sender)
        {
            var lb = sender as ListBox;
            var panel = lb.Presenter?.Panel;
            if (panel != null && panel.Children.Count >= 2 && lb.SelectedIndex >= 0)
            {
                panel.InvokeAfterLayoutUpdated(() =>
                {
                    var si = lb.SelectedIndex;
                    if (si < 0)
                        return;

                    // A null container means the item is not realized; Offset.Y is then compared
                    // with the index and, when they differ, set one item before the selection, so
                    // index 7 gives 6 and index 0 stays 0.
                    var item = lb.ItemContainerGenerator.ContainerFromIndex(si);
                    var sc = lb.Scroll;
                    var so = sc.Offset;

                    // is not realized, so virtulization is just not refreshed value! need invalidated
                    if (item == null)
                    {
                        // check that item correct pass 
                        // if not then just scroll 1 line up
                        if (si != (int)so.Y)
                        {
                            lb.Scroll.Offset = lb.Scroll.Offset.WithY(Math.Max(0, si - 1)); // should be - items per one row
                        }

                        return;
                    }

                    // when item is below edge
                    double bottom = item.Bounds.Bottom;
                    if (bottom > panel.Bounds.Height + 1)
                    {
                        // True when the selection is the last item, for example index 19 of 20
                        // items.
                        var lastIndex = lb.SelectedIndex + 1 >= lb.ItemCount;
                        // The offset is set one below its starting value, layout is forced, then
                        // set one above it, for a net step of one: 41 becomes 40, then 42.
                        if (lastIndex)
                        {
                            // need to scroll down
                            sc.Offset = so.WithY(so.Y - 1);
                            lb.UpdateLayout();
                            sc.Offset = so.WithY(so.Y + 1);
                        }
                        else
                        {
                            // Largest offset that still fills the viewport; an extent of 50 and a
                            // viewport of 8 give 42.
                            double max = sc.Extent.Height - sc.Viewport.Height;
                            // With offset 5, viewport 8 and selection 10, the sum 13 is at least
                            // 10, so the offset steps to 6; with offset 0 the sum 8 is below 10,
                            // so the next branch applies.
                            if (sc.Offset.Y + sc.Viewport.Height >= lb.SelectedIndex)
                            {
                                // its last item but virtulization dont show that
                                sc.Offset = so.WithY(so.Y + 1);
                            }
                            else
                            {
                                // Puts the selection one item below the top, clamped between 0 and
                                // max: selection 10 with max 42 gives 9, and selection 45 gives
                                // 42.
                                double newOffset = Math.Min(max, Math.Max(0, lb.SelectedIndex - 1));
                                sc.Offset = so.WithY(newOffset);
                            }
                        }
                    }
                    // when item is above edge
                    else if (item.Bounds.Top < 0)
                    {
                        // An item cut off above the top sets the offset one item before the
                        // selection, never below 0.
                        lb.Scroll.Offset = lb.Scroll.Offset.WithY(Math.Max(0, lb.SelectedIndex - 1)); // should be - items per one row
                    }
                });
            }
        }
    }
}
