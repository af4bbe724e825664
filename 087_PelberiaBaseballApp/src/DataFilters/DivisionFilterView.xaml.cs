/*
 * Avalonia view for the division data filter, tied to its view model type through the generic
 * navigation base.
 */
namespace Pelberia.Baseball.App.DataFilters;

using Avalonia.Controls;
using Avalonia.Markup.Xaml;

public sealed partial class DivisionFilterView : Pelberia.Views.NavigationViewBase<Core.ViewModels.DataFilters.DivisionDataFilterViewModel>
{
	private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

	public DivisionFilterView()
	{
		// Loads the paired XAML markup so the view's controls exist once construction finishes.
		this.InitializeComponent();
	}
}
