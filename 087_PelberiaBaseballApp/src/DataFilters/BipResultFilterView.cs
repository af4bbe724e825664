/*
 * Shows the BipResult filter view on top of NavigationViewBase with its view model type, and
 * exposes two static converters that turn Safe and Out option values into localized labels through
 * LocalizeByTemplate. Both converters are shared by every instance, and the constructor only loads
 * the markup.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Metadata;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Controls;
using Pelberia.Views;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;

namespace Pelberia.Baseball.App.DataFilters;

public sealed partial class BipResultFilterView : NavigationViewBase<BipResultDataFilterViewModel>
{
	/// <summary>
	/// Labels the options in the Safe column by their localized names.
	/// </summary>
	public static IValueConverter BipSafeResultFilterOptionName { get; } = new FuncValueConverter<BipSafeResultFilterOption, string>(value => value.LocalizeByTemplate());

	/// <summary>
	/// The Out column's counterpart.
	/// </summary>
	public static IValueConverter BipOutResultFilterOptionName { get; } = new FuncValueConverter<BipOutResultFilterOption, string>(value => value.LocalizeByTemplate());

	/// <summary>
	/// Loads the XAML paired with this class and builds its control tree onto this instance.
	/// </summary>
	private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

	public BipResultFilterView()
	{
		// Runs first so that the controls declared in markup exist before anything uses them.
		InitializeComponent();
	}
}
