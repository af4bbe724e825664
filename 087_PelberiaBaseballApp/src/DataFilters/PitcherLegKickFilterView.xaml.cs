/*
 * Avalonia view for the pitcher leg kick data filter that loads its XAML when constructed and
 * provides a converter for the filter's display label.
 */
using Avalonia.Markup.Xaml;
using Pelberia.Controls;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Views;
using global::Avalonia;
using global::Avalonia.Controls;
using global::Avalonia.Data.Converters;
using global::Avalonia.Markup.Xaml;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Pelberia.Baseball.Resources.Core;

namespace Pelberia.Baseball.App.DataFilters;

public sealed partial class PitcherLegKickFilterView : NavigationViewBase<PitcherLegKickDataFilterViewModel>
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public PitcherLegKickFilterView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The label is the DataFilter.PitcherLegKick text, followed by ": " and the value when one is
    /// given, so "High" gives "&lt;label&gt;: High", while null or empty gives the bare label with
    /// no colon.
    /// </summary>
    public static IValueConverter PitcherLegKickName { get; } =
        new FuncValueConverter<string, string>(n => !string.IsNullOrEmpty(n) ? $"{DataFilter.PitcherLegKick}: {n}" : DataFilter.PitcherLegKick);
}
