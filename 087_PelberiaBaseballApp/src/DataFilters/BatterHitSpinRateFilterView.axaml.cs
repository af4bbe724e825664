using Avalonia.Markup.Xaml;
using Avalonia.Input;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters;

public sealed partial class BatterHitSpinRateFilterView : NavigationViewBase<BatterHitSpinRateDataFilterViewModel>
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public BatterHitSpinRateFilterView()
    {
        InitializeComponent();
    }

    // Claim keyboard focus when clicked on an empty part of the panel.
    private void InputElement_OnPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        // Only fires on empty areas because the grid's White background makes them hit-testable.
        Focus();
    }
}
