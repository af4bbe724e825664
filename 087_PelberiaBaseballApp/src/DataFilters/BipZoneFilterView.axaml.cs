/*
 * Loads the XAML for a zone filter view, copies field-zone selection changes onto each zone
 * model's IsSelected flag, and offers two static converters for bindings.
 */
using Avalonia.Markup.Xaml;
using System.Linq;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Data.Converters;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Common;
using Avalonia.Media;
using Pelberia.Baseball.Controls.HeatMap.Zones;
using Pelberia.Baseball.Model;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters;

public sealed partial class BipZoneFilterView : NavigationViewBase<BipZoneFilterViewModel>
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public BipZoneFilterView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Each facet must also implement ISelectableModel, or the cast throws InvalidCastException.
    /// </summary>
    private void OnFieldZonesSelectionChanged(object sender, FieldZoneSelectionChangedEventArgs e)
    {
        foreach (IFieldZoneFacet face in e.NewSelection)
        {
            ((ISelectableModel)face).IsSelected = true;
        }
        // Except clears only facets that left the selection, so facets in both sets stay selected
        // from the loop above.
        foreach (IFieldZoneFacet face in e.OldSelection.Except(e.NewSelection))
        {
            ((ISelectableModel)face).IsSelected = false;
        }
    }
    /// <summary>
    /// Turns an option value into localized display text.
    /// </summary>
    public static IValueConverter BipZoneOptionsName { get; } =
        new FuncValueConverter<BipZoneOption, string>(value => Converters.Localization.Localize(value));

    /// <summary>
    /// Gives white text for a selected item and black otherwise.
    /// </summary>
    public static IValueConverter ForegroundConverter { get; } =
        new FuncValueConverter<bool, IBrush>(selected =>
            selected ? Brushes.White : Brushes.Black);
}
