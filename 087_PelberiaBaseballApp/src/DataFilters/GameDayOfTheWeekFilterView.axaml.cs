/*
 * Code-behind for the day-of-week filter view, which loads its XAML markup and exposes a value
 * converter for XAML bindings.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Data.Converters;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters;

public sealed class GameDayOfTheWeekFilterView : NavigationViewBase<GameDayOfTheWeekDataFilterViewModel>
{
    public GameDayOfTheWeekFilterView() => AvaloniaXamlLoader.Load(this);

    /// <summary>
    /// Static, so XAML can reference it through x:Static; it is read from Converters once, when the
    /// type initializes.
    /// </summary>
    public static IValueConverter GameDayOfTheWeekName { get; } = Converters.GameDayOfTheWeekName;
}
