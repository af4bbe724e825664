/*
 * Avalonia view for the start baserunner location filter view model, whose constructor loads the
 * paired XAML layout.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters;

public sealed partial class StartBaserunnerLocationFilterView : NavigationViewBase<StartBaserunnerLocationDataFilterViewModel>
{
    /// <summary>
    /// Controls declared in the XAML exist only after this load has run.
    /// </summary>
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public StartBaserunnerLocationFilterView()
    {
        InitializeComponent();
    }
}
