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
    /// Referenced from the XAML through x:Static to label each checkbox. Any value matching none of
    /// the four sides is labelled "Unknown".
    /// </summary>
    public static IValueConverter BatterHandsName { get; } = new FuncValueConverter<object ,string>(value => (Shared.Baseball.BatterHands)value! switch
    {
        { } x when x == Shared.Baseball.BatterHands.Left => "Left",
        { } x when x == Shared.Baseball.BatterHands.Right => "Right",
        { } x when x == Shared.Baseball.BatterHands.Switch => "Switch",
        { } x when x == Shared.Baseball.BatterHands.Unknown => "Unknown",
        _ => "Unknown"
    });
}
