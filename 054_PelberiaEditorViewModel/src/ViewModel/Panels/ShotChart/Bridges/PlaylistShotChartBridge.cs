/*
 * Gives the playlist panel two-way selection sync with the chart. Each change to the panel's
 * SelectedItems sends the full set of transient ids to the chart. Each chart selection change is
 * applied back through ApplySelection with notifications suspended.
 */
using Pelberia.Client.Controls.ShotChart.Events;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Client.Controls.ShotChart.ViewModels;
using Pelberia.Editor.ViewModel.ViewModel.Panels.ShotChart.Adapters;
using System.Reactive.Linq;
using ReactiveUI;
using DynamicData.Binding;
using System.Reactive.Disposables;


namespace Pelberia.Editor.ViewModel.ViewModel.Panels.ShotChart.Bridges;

public class PlaylistShotChartBridge : BaseShotChartBridge
{
	private readonly PlaylistPanelViewModel _panel;
	private readonly ShotChartViewModel _shotChartViewModel;

	public PlaylistShotChartBridge(
		PlaylistPanelViewModel panel, ShotChartViewModel shotChartViewModel, IShotChartAdapterFactory shotChartAdapterFactory) : base(panel, shotChartViewModel, shotChartAdapterFactory)
	{
		_panel = panel;
		_shotChartViewModel = shotChartViewModel;
		if (Adapter == null)
		{
			return;
		}

		// Resends every selected id on each collection change rather than a diff, so the chart
		// always mirrors the whole selection.
		_panel.SelectedItems
			.ObserveCollectionChanges()
			.Subscribe(ch => ShotChartViewModel.SetSelectedPoints(_panel.SelectedItems.Select(s => s.TransientId).ToArray()))
			.DisposeWith(Disposables);

		_shotChartViewModel.SelectionChanged += ShotChartViewModelOnSelectionChanged;
	}

	private void ShotChartViewModelOnSelectionChanged(object? sender,
		SelectedPointsChangedEventArgs args)
	{
		DoWithSuppressNotification(() =>
		{
			// The snapshot is taken inside the suspended scope, before ApplySelection starts
			// changing the collection.
			var currentSelectedItems = _panel.SelectedItems.Select(i => i.TransientId).ToHashSet();
			ApplySelection(currentSelectedItems, args);
		});
	}
	
	protected override void Dispose(bool disposing)
	{
		// Unhooks the playlist-specific handler whatever the value of disposing, then lets the
		// base end the shared wiring.
		_shotChartViewModel.SelectionChanged -= ShotChartViewModelOnSelectionChanged;
		base.Dispose(disposing);
	}
}
