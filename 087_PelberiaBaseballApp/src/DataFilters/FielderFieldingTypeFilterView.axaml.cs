/*
 * Avalonia view for the fielding-type data filter that loads its XAML layout when constructed and
 * offers a static converter for labels, where a null fielding type reads "All positions".
 */
using Avalonia.Data.Converters;
using Avalonia.Data;
using Avalonia.Markup.Xaml;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using Pelberia.Controls;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters;

public sealed partial class FielderFieldingTypeFilterView : NavigationViewBase<FielderFieldingTypeDataFilterViewModel>
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    /// <summary>
    /// Converter to the name of the specified facet
    /// </summary>
    public static IValueConverter FielderFieldingTypeName { get; } =
        new FuncValueConverter<FieldingType?, string?>(b => b is { } type ? DataFilterNameConverter.Name(type) : "All positions");
    
    public FielderFieldingTypeFilterView()
    {
        // Without loading the markup here, the view would show no content.
        InitializeComponent();
    }
}
