/*
 * Avalonia view for the baserunner movement filter that loads its XAML markup when constructed and
 * exposes two shared value converters as static properties.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Views;
using System.Diagnostics.CodeAnalysis;

namespace Pelberia.Baseball.App.DataFilters;

public sealed class BaserunnerMovementFilterView : NavigationViewBase<BaserunnerMovementFilterViewModel>
{
    /// <summary>
    /// Each converter is created once and shared by every instance of the view.
    /// </summary>
    public static IValueConverter BaserunnerMovementSafe { get; } = new BaserunnerMovementSafeConverter();

    public static IValueConverter BaserunnerMovementOut { get; } = new BaserunnerMovementOutConverter();

    public BaserunnerMovementFilterView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Passing false skips loading the markup.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
