/*
 * Filter view whose layout loads from XAML on construction and which asks for keyboard focus when
 * its pointer-press handler runs.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;
using Avalonia.Input;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters;

public sealed partial class BatterEstimatedHitDistanceFilterView : NavigationViewBase<BatterEstimatedHitDistanceDataFilterViewModel>
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public BatterEstimatedHitDistanceFilterView()
    {
        InitializeComponent();
    }
    
    private void InputElement_OnPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        // Requests focus for the view itself rather than for the element that raised the press.
        Focus();
    }
}
