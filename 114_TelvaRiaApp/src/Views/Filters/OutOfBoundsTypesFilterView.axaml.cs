/*
 * View for the out of bounds types filter, typed to its view model; it only loads its XAML.
 */
using Avalonia.Markup.Xaml;
using TelvaRia.Core.ViewModels.Filters.OutOfBounds;
using Pelberia.Views;

namespace TelvaRia.App.Views.Filters;

public partial class OutOfBoundsTypesFilterView : NavigationViewBase<OutOfBoundsTypesFilterViewModel>
{
    public OutOfBoundsTypesFilterView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
