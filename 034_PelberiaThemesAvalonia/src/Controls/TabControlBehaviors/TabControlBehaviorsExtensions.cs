/*
 * Chooses a replacement tab for a TabControl according to a TabSwitchSelectionOrder, returning
 * null when nothing matches.
 */
using System;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Xaml.Interactivity;

namespace Pelberia.Themes.Avalonia.Controls.TabControlBehaviors
{
    public static class TabControlBehaviorsExtensions
    {
        public static Control FindSuitableTabItem(this TabControl tabControl, TabSwitchSelectionOrder selectionOrder)
        {
            var items = tabControl.Items
                .OfType<Control>()
                .Where(t => t.IsVisible)
                .ToList();

            switch (selectionOrder)
            {
                case TabSwitchSelectionOrder.SelectFirst:
                    // Among visible items this takes the first enabled one, otherwise the first
                    // with opacity above zero, which may be disabled.
                    return items.FirstOrDefault(item => item.IsEnabled)
                           ?? items.FirstOrDefault(item => item.Opacity > 0);
                case TabSwitchSelectionOrder.SelectLast:
                    return items.LastOrDefault(item => item.IsEnabled)
                           ?? items.LastOrDefault(item => item.Opacity > 0);
                case TabSwitchSelectionOrder.NextThenPrevious:
                    // Searches forward from the selection, then backward toward it. For example,
                    // with five items, index 2 selected and items 3 and 4 disabled, the nearest
                    // earlier usable item, index 1, is returned. With SelectedIndex -1 the whole
                    // list is searched forward.
                    var all = tabControl.Items.OfType<Control>().ToList();
                    var selected = tabControl.SelectedIndex;
                    return all.Skip(selected + 1).FirstOrDefault(item => item.IsVisible && item.IsEnabled)
                           ?? all.Take(Math.Max(selected, 0)).LastOrDefault(item => item.IsVisible && item.IsEnabled);
                default:
                    throw new NotImplementedException($"TabSwitchSelectionOrder {selectionOrder} not implemented");
            }
        }
    }
}
