using System.CodeDom.Compiler;
using Avalonia.Controls;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters;

public sealed class BatterLaunchAngleFilterView : NavigationViewBase<BatterLaunchAngleDataFilterViewModel>
{
	[GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
	internal global::Avalonia.Controls.StackPanel header;

	public BatterLaunchAngleFilterView()
	{
		InitializeComponent();
	}

	private void InputElement_OnPointerPressed(object? sender, global::Avalonia.Input.PointerPressedEventArgs e)
    {
        Focus();
    }
	
	[GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
	[global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
	public void InitializeComponent(bool loadXaml = true) {
		if (loadXaml) {
			global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
		}
		var nameScope = this.FindNameScope();
		header = nameScope != null ? ((global::Avalonia.Controls.StackPanel)nameScope.Find("header")) : null;
	}
}
