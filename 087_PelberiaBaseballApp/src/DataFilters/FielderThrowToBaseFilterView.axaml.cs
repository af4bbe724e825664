/*
 * Code-behind for an Avalonia view typed to FielderThrowToBaseDataFilterViewModel; construction
 * loads its XAML markup.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters;

public sealed partial class FielderThrowToBaseFilterView : NavigationViewBase<FielderThrowToBaseDataFilterViewModel>
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public FielderThrowToBaseFilterView()
    {
        // Must run first, because the controls declared in the XAML do not exist until it is
        // loaded.
        InitializeComponent();
    }

    public static IValueConverter FielderThrowToBaseName { get; }
}
