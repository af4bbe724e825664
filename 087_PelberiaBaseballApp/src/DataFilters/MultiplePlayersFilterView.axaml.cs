using Avalonia.Markup.Xaml;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters;

public sealed partial class MultiplePlayersFilterView : NavigationViewBase<MultiplePlayersFilterViewModel>
{
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }

    public MultiplePlayersFilterView()
    {
        // Loads the XAML layout, whose compiled bindings expect a MultiplePlayersFilterViewModel.
        InitializeComponent();
    }
}
