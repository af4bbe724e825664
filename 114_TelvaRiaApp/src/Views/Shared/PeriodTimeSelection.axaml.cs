/*
 * User control that exposes Facets, a sequence of filter facets over HeatMapShot items where
 * entries may be null. The XAML loaded in the constructor binds to this property.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

namespace TelvaRia.App.Views.Shared;

public class PeriodTimeSelection : UserControl
{
    public static readonly StyledProperty<IEnumerable<IFilterFacet<HeatMapShot>?>> FacetsProperty = AvaloniaProperty.Register<PeriodTimeSelection, IEnumerable<IFilterFacet<HeatMapShot>?>>(nameof(Facets));

    public PeriodTimeSelection()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }

    public IEnumerable<IFilterFacet<HeatMapShot>?> Facets
    {
        get { return GetValue(FacetsProperty); }
        set { SetValue(FacetsProperty, value); }
    }
}
