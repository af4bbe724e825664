/*
 * Avalonia view for FielderFieldingDirectionDataFilterViewModel that loads its XAML markup when
 * constructed and exposes a shared name converter to its bindings.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Data.Converters;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Views;
using Pelberia.Baseball.Resources.Core;

namespace Pelberia.Baseball.App.DataFilters;

public sealed partial class FielderFieldingDirectionFilterView : NavigationViewBase<FielderFieldingDirectionDataFilterViewModel>
{
    /// <summary>
    /// Loads the XAML paired with this class, which builds the view's controls.
    /// </summary>
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public FielderFieldingDirectionFilterView() => InitializeComponent();

    /// <summary>
    /// Static, so every binding shares the single DataFilterNameConverter instance.
    /// </summary>
    public static IValueConverter FielderFieldingDirectionName { get; } = DataFilterNameConverter.Instance;
}
