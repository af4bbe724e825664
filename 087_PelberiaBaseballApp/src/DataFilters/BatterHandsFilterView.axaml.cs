using Avalonia.Data.Converters;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Controls;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters;

public sealed partial class BatterHandsFilterView : NavigationViewBase<BatterHandsDataFilterViewModel>
{
    public BatterHandsFilterView()
    {
        InitializeComponent();
    }
    
    /// <summary>
    /// Referenced from the XAML through x:Static to label each checkbox with its hands position.
    /// </summary>
    public static IValueConverter BatterHandsName { get; } = DataFilterNameConverter.Instance;

    private void InitializeComponent() => Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
}
