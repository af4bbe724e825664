/*
 * Syncs a timeline panel's selection with the chart. The selection is read from the panel's Bridge
 * rather than from SelectedItems. Timeline selection changes push ids to the chart, and chart
 * selection changes go back through ApplySelection. A null Bridge makes both directions do
 * nothing.
 */
using Pelberia.Editor.ViewModel.Panels;
using System.Reactive.Linq;
using Pelberia.Client.Controls.ShotChart.ViewModels;
using Pelberia.Client.Controls.ShotChart.Events;
using Pelberia.Client.Skia.Extensions;
using Pelberia.Editor.ViewModel.ViewModel.Panels.ShotChart.Adapters;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.ShotChart.Bridges;

public class TimelineBaseShotChartBridge : BaseShotChartBridge
{
	private readonly TimelineContentViewModelWithClips<Client.Controls.Timeline.TimelineViewModel> _panel;

	public TimelineBaseShotChartBridge(
		TimelineContentViewModelWithClips<Client.Controls.Timeline.TimelineViewModel> panel,
		ShotChartViewModel shotChartViewModel, IShotChartAdapterFactory shotChartAdapterFactory): base(panel, shotChartViewModel, shotChartAdapterFactory)
	{
		_panel = panel;

		if (Adapter == null)
		{
			return;
		}
		// The handler is subscribed and then run once, so the chart starts out showing the current
		// timeline selection.
		panel.Timeline.SelectionChanged += SyncSelectedItems;
		SyncSelectedItems();
		shotChartViewModel.SelectionChanged += ShotChartViewModelOnSelectionChanged;
	}

	private void ShotChartViewModelOnSelectionChanged(object? sender,
		SelectedPointsChangedEventArgs args)
	{
		// With no Bridge the current selection can't be read, so chart selection changes are
		// ignored.
		if (_panel.Bridge == null)
		{
			return;
		}
		DoWithSuppressNotification(() =>
		{
			var currentSelectedItems =_panel.Bridge.GetSelectedItems().Select(i => i.TransientId).ToHashSet();
			ApplySelection(currentSelectedItems, args);
		});
	}

	private void SyncSelectedItems()
	{
		if (_panel.Bridge == null)
		{
			return;
		}
		// Distinct removes repeated ids that the bridge may report before they reach the chart;
		// for example, ids a, a, b become a, b.
		var selectedIds = _panel.Bridge.GetSelectedItems().Select(i => i.TransientId).Distinct().ToArray();
		ShotChartViewModel.SetSelectedPoints(selectedIds);
	}

	protected override void Dispose(bool disposing)
	{
		// Removes both handlers whatever the value of disposing, before base cleanup.
		_panel.Timeline.SelectionChanged -= SyncSelectedItems;
		ShotChartViewModel.SelectionChanged -= ShotChartViewModelOnSelectionChanged;
		base.Dispose(disposing);
	}
}
