/*
 * Code-behind for an Avalonia view typed to BattingPositionViewModel, whose constructor loads the
 * paired XAML markup into the view.
 */
namespace Pelberia.Baseball.App.DataFilters;

using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Controls;
using Pelberia.Views;

using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using ReactiveUI;
using Avalonia.Markup.Xaml;

public sealed partial class BattingPositionFilterView : NavigationViewBase<BattingPositionViewModel>
{
	/// <summary>
	/// Applies the markup that pairs with this class to this instance.
	/// </summary>
	private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

	public BattingPositionFilterView()
	{
		// Without this call the controls declared in the markup are never created.
		this.InitializeComponent();
	}
}
