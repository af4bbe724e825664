/*
 * Shows and hides a native menu item by inserting it into, or removing it from, the item list of
 * the last non-null parent menu it saw, placing reinserted items by their attached priority.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using ReactiveUI;

namespace Pelberia.Editor.View.Tools;

public class CustomNativeMenuItem : MyNativeMenuItem
{
    public static readonly StyledProperty<bool> IsVisibleProperty = AvaloniaProperty.Register<CustomNativeMenuItem, bool>(
        nameof(IsVisible), true);

    public bool IsVisible
    {
        get => GetValue(IsVisibleProperty);
        set => SetValue(IsVisibleProperty, value);
    }

    private NativeMenu? _lastNonNullParent;

    public CustomNativeMenuItem()
    {
        // Null parents are filtered out so that leaving a menu does not erase the remembered one;
        // each new parent reapplies the current visibility.
        this.WhenAnyValue(_ => _.Parent).Where(p => p != null).Subscribe(OnNonNullParentSet);
        this.WhenAnyValue(_ => _.IsVisible).Subscribe(OnIsVisibleChanged);
    }

    private void OnNonNullParentSet(NativeMenu? value)
    {
        _lastNonNullParent = value;
        OnIsVisibleChanged(IsVisible);
    }

    private void OnIsVisibleChanged(bool value)
    {
        if (_lastNonNullParent?.Items == null) return;

        if (value)
        {
            if (!_lastNonNullParent.Items.Contains(this))
            {
                // Find the proper index according to priority
                var priorityOfThis = NativeMenuItemPriorityBehavior.GetPriority(this);
                // Stable ordering keeps ties in list order, so the item goes after the last
                // equal-or-lower one; with listed priorities 1, 3, 5 and this item at 3, the index
                // is 2, and with none lower it is 0.
                var lastItemWithLowerOrEqualPriority = _lastNonNullParent.Items
                    .OrderBy(NativeMenuItemPriorityBehavior.GetPriority)
                    .LastOrDefault(
                        i => NativeMenuItemPriorityBehavior.GetPriority(i) <= priorityOfThis);
                var index = lastItemWithLowerOrEqualPriority != null
                    ? _lastNonNullParent.Items.IndexOf(lastItemWithLowerOrEqualPriority) + 1
                    : 0;
                _lastNonNullParent.Items.Insert(index, this);
            }
        }
        else
        {
            if (_lastNonNullParent.Items.Contains(this))
            {
                _lastNonNullParent.Items.Remove(this);
            }
        }
    }
}
