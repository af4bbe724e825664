/*
 * Avalonia view for the batter stride filter: the constructor loads its XAML, and a static
 * property shares one converter instance for its bindings.
 */
using Avalonia.Markup.Xaml;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Views;
using Avalonia.Data.Converters;

namespace Pelberia.Baseball.App.DataFilters;

public sealed partial class BatterStrideFilterView : NavigationViewBase<BatterStrideDataFilterViewModel>
{
    public BatterStrideFilterView()
    {
        // Loads the XAML so its controls exist before the view is used.
        this.InitializeComponent();
    }

    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    /// <summary>
    /// Created once and shared by every instance of this view.
    /// </summary>
    public static IValueConverter BatterStrideName { get; } = new BatterStrideNameValueConverter();
}
