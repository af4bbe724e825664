/*
 * View for a practice-type data filter that loads its Avalonia markup on construction and exposes
 * a static converter turning practice session types into localized display text.
 */
using Avalonia;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml;
using Avalonia.Reactive;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Views;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using System;

namespace Pelberia.Baseball.App.DataFilters;
public sealed partial class PracticeTypeFilterView : NavigationViewBase<PracticeTypeDataFilterViewModel> {
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public PracticeTypeFilterView() {
        InitializeComponent();
    }

    /// <summary>
    /// One-way converter from a session type to the text returned by the shared localization
    /// helper.
    /// </summary>
    public static readonly IValueConverter Converter = new FuncValueConverter<PracticeSessionType, string>(value => Converters.Localization.Localize(value));
}
