/*
 * Avalonia filter view for BatterDirectionDataFilterViewModel that loads its markup at
 * construction and takes focus on pointer presses.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Avalonia.Interactivity;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters;

public sealed partial class BatterDirectionFilterView : NavigationViewBase<BatterDirectionDataFilterViewModel>
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public BatterDirectionFilterView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Calls Focus on the view itself, so a pointer press pulls keyboard focus to this control if
    /// it is focusable.
    /// </summary>
    private void InputElement_OnPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        Focus();
    }
}
