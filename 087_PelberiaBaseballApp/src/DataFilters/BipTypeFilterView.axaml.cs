/*
 * Loads its XAML layout when constructed and exposes a static converter that turns a
 * BipTypeFilterOption into its display name for bindings.
 */
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters;

public sealed partial class BipTypeFilterView : NavigationViewBase<BipTypeFilterViewModel>
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public BipTypeFilterView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// A null option converts to an empty string instead of being passed to
    /// DataFilterNameConverter.Name.
    /// </summary>
    public static IValueConverter BipTypeName { get; } = new FuncValueConverter<BipTypeFilterOption?, string>(n => n is { } option ? DataFilterNameConverter.Name(option) : string.Empty);
}
