/*
 * Code-behind for an Avalonia view typed to BatterLegKickDataFilterViewModel, which builds its
 * controls from the paired XAML markup.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters;

public sealed partial class BatterLegKickFilterView : NavigationViewBase<BatterLegKickDataFilterViewModel>
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public BatterLegKickFilterView()
    {
        // Loads the XAML before anything touches the view's controls.
        InitializeComponent();
    }

    public static IValueConverter BatterLegKickName { get; }
}
