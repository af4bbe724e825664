/*
 * Avalonia view whose converter turns a NonBipResultFilterOption into display text, using the
 * control's view model to choose a pitcher-specific label for strikeouts.
 */
using Avalonia.Markup.Xaml;
using System;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Pelberia.Baseball.Core.ViewModels;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Controls.Converters;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters;

public sealed partial class NonBipResultFilterView : NavigationViewBase<NonBipResultDataFilterViewModel>
{
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }

    public NonBipResultFilterView()
    {
        InitializeComponent();
    }

    public static IMultiValueConverter NonBipResultFilterOptionName { get; } =
        new FuncValuesConverter<NonBipResultFilterOption, Control, string>(
            (type, control) =>
            {
                // With no control there is no data context to read, so an empty string is
                // returned.
                if (control is null)
                {
                    return string.Empty;
                }

                // Expects the control's DataContext to be a NonBipResultDataFilterViewModel; any
                // other type fails the cast.
                bool isPitcher = ((NonBipResultDataFilterViewModel)control.DataContext!).Model.MainPlayerFilter.IsPitcher();
                if (type.Equals(NonBipResultFilterOption.Strikeout))
                {
                    if (isPitcher)
                    {
                        return Pelberia.Baseball.Resources.Core.DataFilter.StrikeoutPitcher;
                    }
                }

                // Non-pitcher strikeouts and all other options get their generic localized name.
                return Converters.Localization.Localize(type);
            }
        );
}
