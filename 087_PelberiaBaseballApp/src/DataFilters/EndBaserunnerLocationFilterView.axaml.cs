/*
 * Avalonia view for the end-baserunner-location filter, typed to its view model through
 * NavigationViewBase, whose constructor loads the matching XAML markup.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Data.Converters;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters;
using Pelberia.Baseball.Core.ViewModels.DataFilters;

public sealed partial class EndBaserunnerLocationFilterView : NavigationViewBase<EndBaserunnerLocationDataFilterViewModel>
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public EndBaserunnerLocationFilterView()
    {
        // Must run first, because the markup's controls exist only after loading.
        InitializeComponent();
    }

    public static IValueConverter SafeEndLocationFilterOptionName { get; }
    public static IValueConverter OutEndLocationFilterOptionName { get; }
}
