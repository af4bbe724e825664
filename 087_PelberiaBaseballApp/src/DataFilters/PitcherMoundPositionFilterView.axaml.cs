/*
 * Loads its Avalonia XAML markup when constructed and exposes a shared converter for turning a
 * pitcher mound position into a name.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Data.Converters;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters;

public sealed partial class PitcherMoundPositionFilterView : NavigationViewBase<PitcherMoundPositionDataFilterViewModel>
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public PitcherMoundPositionFilterView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Static, so markup can reference it without an instance; it returns the converter held by
    /// Converters.
    /// </summary>
    public static IValueConverter PitcherMoundPositionName => Converters.PitcherMoundPositionName;
}
