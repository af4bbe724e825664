/*
 * Avalonia view that loads its XAML markup, records its current data context as a view model, and
 * exposes two static converters for its bindings. One turns an in-zone option into localized text;
 * the other decides switch visibility from a hand value and the recorded view model.
 */
using Avalonia.Markup.Xaml;
using System;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters;

public sealed partial class InZoneFilterView : NavigationViewBase<InZoneFilterViewModel>
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    /// <summary>
    /// Static, so every instance shares it and the most recent data context change overwrites it.
    /// </summary>
    private static InZoneFilterViewModel? _vm;

    public InZoneFilterView()
    {
        InitializeComponent();
    }
    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);
        // A data context of any other type stores null, so the switch converter falls back to
        // checking the hand alone.
        _vm = DataContext as InZoneFilterViewModel;
    }

    public static IValueConverter InZoneName { get; } = new FuncValueConverter<InZoneOption, string>(value => Converters.Localization.Localize(value));

    public static IValueConverter HideOrShowSwitchPlayerView { get; } = new FuncValueConverter<Hand, bool>(value =>
    {
        // Non-baseball hides the switch; otherwise, or with no view model, only Hand.Left or Hand.Right
        // shows it.
        return _vm is not null && _vm.IsBaseball is false ? false : value switch
        {
            Hand.Left => true,
            Hand.Right => true,
            _ => false,
        };
    });

}
