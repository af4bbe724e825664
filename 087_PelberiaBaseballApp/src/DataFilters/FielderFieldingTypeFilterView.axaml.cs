using Avalonia.Data.Converters;
using Avalonia.Data;
using Avalonia.Markup.Xaml;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Model;
using Pelberia.Controls;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters;

public sealed partial class FielderFieldingTypeFilterView : NavigationViewBase<FielderFieldingTypeDataFilterViewModel>
{
    /// <summary>
    /// Converter to the name of the specified facet
    /// </summary>
    public static IValueConverter FielderFieldingTypeName { get; } =
        new FuncValueConverter<FielderFieldingType?, string?>(b => b?.Name ?? "All positions");
    
    public FielderFieldingTypeFilterView()
    {
        // Loads the paired markup, whose checkbox labels use the static FielderFieldingTypeName
        // converter, so a null facet reads "All positions".
        InitializeComponent();
    }
}
