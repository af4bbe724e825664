/*
 * Avalonia view whose constructor loads its matching XAML markup, with its generic base typed to
 * the hit-speed filter view model.
 */
using Avalonia.Markup.Xaml;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters;

public sealed partial class HitSpeedFilterView : NavigationViewBase<HitSpeedDataFilterViewModel>
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public HitSpeedFilterView()
    {
        // Controls declared in the markup exist only after this call.
        InitializeComponent();
    }
}
