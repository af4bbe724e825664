/*
 * Hosts a search box and a player grid for choosing several players in a filter. The constructor
 * loads the markup and looks up both named controls. While the control is in the visual tree, a
 * tunnelling pointer handler copies the Shift state of each press on the grid into the view model.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Controls;
using System.Diagnostics.CodeAnalysis;

namespace Pelberia.Baseball.App.DataFilters;

public sealed partial class MultiplePlayersSharedFilterControl : UserControl
{
	internal global::Avalonia.Controls.TextBox txtSearch;
	internal global::Pelberia.Controls.DataGrid multiPlayerDataGrid;

	private void InitializeComponent(bool loadXaml = true)
	{
		if (loadXaml)
		{
			global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
		}
		var nameScope = global::Avalonia.Controls.NameScopeExtensions.FindNameScope(this);
		txtSearch = nameScope?.Find<global::Avalonia.Controls.TextBox>("txtSearch");
		multiPlayerDataGrid = nameScope?.Find<global::Pelberia.Controls.DataGrid>("multiPlayerDataGrid");
	}

	/// <summary>
	/// Maps the filter's player kind to its localized prompt; any other kind yields an empty
	/// string.
	/// </summary>
	public static readonly IValueConverter SelectPlayersConverter = new FuncValueConverter<PlayerFilterType, string>(value =>
	{
		return value switch
		{
			PlayerFilterType.Pitcher => Master.SelectPitchers,
			PlayerFilterType.Batter => Master.SelectBatters,
			PlayerFilterType.Fielder => Master.SelectFielders,
			PlayerFilterType.Baserunner => Master.SelectBaserunners,
			PlayerFilterType.Catcher => Master.SelectCatchers,
			_ => string.Empty,
		};
	});

	public MultiplePlayersSharedFilterControl()
	{
		InitializeComponent();

		FocusHack.SelectAllTextOnGotFocus(txtSearch);
	}

	protected override void OnAttachedToVisualTree(VisualTreeAttachmentEventArgs e)
	{
		base.OnAttachedToVisualTree(e);

		// Tunnel routing sees the press on its way down, before bubbling handlers inside the grid,
		// so ShiftPressed is already set when they run.
		multiPlayerDataGrid.AddHandler(PointerPressedEvent, MultiPlayerDataGrid_OnPointerPressed, RoutingStrategies.Tunnel);
	}

	protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
	{
		multiPlayerDataGrid.RemoveHandler(PointerPressedEvent, MultiPlayerDataGrid_OnPointerPressed);

		base.OnDetachedFromVisualTree(e);
	}

	private void MultiPlayerDataGrid_OnPointerPressed(object? sender, PointerPressedEventArgs e)
	{
		// Assumes DataContext is this view model; a null or different context makes this line
		// throw.
		var viewModel = (MultiplePlayersSharedFilterControlViewModel)DataContext!;
		viewModel.ShiftPressed = e.KeyModifiers.HasFlag(KeyModifiers.Shift);
	}
}
