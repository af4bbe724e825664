/*
 * Avalonia view typed to the next-fielder filter view model, with its content built from its XAML
 * markup.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters;

public sealed partial class NextFielderFilterView : NavigationViewBase<NextFielderDataFilterViewModel>
{
	private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

	public NextFielderFilterView()
	{
		// Loading the markup here creates the content that the XAML file defines for this view.
		this.InitializeComponent();
	}
}
