/*
 * Avalonia code-behind that fills this control from its XAML markup, with its view model type
 * fixed by NavigationViewBase.
 */
using Avalonia.Markup.Xaml;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters;

public sealed partial class PitchCountFilterView : NavigationViewBase<PitchCountDataFilterViewModel>
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public PitchCountFilterView()
    {
        // Loads the XAML during construction, so the controls it defines exist once the
        // constructor returns.
        this.InitializeComponent();
    }
}
