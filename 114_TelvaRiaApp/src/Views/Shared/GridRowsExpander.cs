/*
 * Button that flips IsExpanded on each click. The property binds two-way by default, so a bound
 * row model follows each toggle. ShowExpander and IsLoading only hold state for templates or
 * styles to read.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;

namespace TelvaRia.App.Views.Shared;

public class GridRowsExpander : Button
{
    public static readonly DirectProperty<GridRowsExpander, bool> IsExpandedProperty =
         AvaloniaProperty.RegisterDirect<GridRowsExpander, bool>(nameof(IsExpanded),
             (c) => c.IsExpanded,
             (c, v) => c.IsExpanded = v,
             defaultBindingMode: BindingMode.TwoWay);

    public static readonly DirectProperty<GridRowsExpander, bool> ShowExpanderProperty =
         AvaloniaProperty.RegisterDirect<GridRowsExpander, bool>(nameof(ShowExpander),
             (c) => c.ShowExpander,
             (c, v) => c.ShowExpander = v);

    public static readonly DirectProperty<GridRowsExpander, bool> IsLoadingProperty =
         AvaloniaProperty.RegisterDirect<GridRowsExpander, bool>(nameof(IsLoading),
             (c) => c.IsLoading,
             (c, v) => c.IsLoading = v);

    /// <summary>
    /// Backing fields for the direct properties. SetAndRaise raises a change notification only when
    /// the new value differs from the stored one.
    /// </summary>
    private bool _isExpanded;
    private bool _showExpander;
    private bool _isLoading;

    public bool IsExpanded
    {
        get { return _isExpanded; }
        set { SetAndRaise(IsExpandedProperty, ref _isExpanded, value); }
    }

    public bool ShowExpander
    {
        get { return _showExpander; }
        set { SetAndRaise(ShowExpanderProperty, ref _showExpander, value); }
    }

    public bool IsLoading
    {
        get { return _isLoading; }
        set { SetAndRaise(IsLoadingProperty, ref _isLoading, value); }
    }

    protected override void OnClick()
    {
        // The base call raises Click and runs any Command before the toggle. A command therefore
        // still sees the old IsExpanded value, for example false when the row is about to expand.
        base.OnClick();

        IsExpanded = !IsExpanded;
    }
}
