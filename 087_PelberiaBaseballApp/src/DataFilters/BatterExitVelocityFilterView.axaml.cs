/*
 * Code-behind for an Avalonia view typed to an exit-velocity filter view model; its constructor
 * builds the view from its XAML markup.
 */
using Avalonia.Markup.Xaml;
using ReactiveUI;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters;

public sealed partial class BatterExitVelocityFilterView : NavigationViewBase<BatterExitVelocityDataFilterViewModel>
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public BatterExitVelocityFilterView()
    {
        // The paired XAML must load here, or the view has no controls.
        InitializeComponent();
    }
}
