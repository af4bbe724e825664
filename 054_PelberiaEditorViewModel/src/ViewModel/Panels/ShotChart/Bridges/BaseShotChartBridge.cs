/*
 * Keeps a shot chart view model in step with a content panel's clip rows. The constructor asks the
 * factory for an adapter, and if it gets none it wires nothing. Otherwise it watches the panel's
 * item proxy, so that adding or removing rows, or changing a row's tags or position, rebuilds the
 * shot points and picks the court. It also answers the chart's playback and zone requests by
 * finding rows through their TransientId. Subclasses reuse Disposables, ApplySelection and
 * DoWithSuppressNotification for their own selection wiring, and Dispose unhooks the chart events
 * and ends the subscriptions.
 */
using System.Reactive.Disposables;
using ReactiveUI;
using System.Reactive.Subjects;
using System.Reactive.Linq;
using System.Text.Json;
using DynamicData;
using DynamicData.Binding;
using Pelberia.Editor.ViewModel.ViewModel.Panels.ShotChart.Adapters;
using LanvaLix.Tagging;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.ShotChart.ViewModels;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Controls;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.ShotChart.Bridges;

public class BaseShotChartBridge : IDisposable
{
	private readonly ContentPanelBaseViewModel _panel;
	protected readonly IShotChartAdapter Adapter;

	protected ShotChartViewModel ShotChartViewModel { get; }
	protected CompositeDisposable Disposables { get; } = [];

	public BaseShotChartBridge(
		ContentPanelBaseViewModel panel, ShotChartViewModel shotChartViewModel, IShotChartAdapterFactory shotChartAdapterFactory)
	{
		_panel = panel;
		ShotChartViewModel = shotChartViewModel;
		Adapter = shotChartAdapterFactory.Create();

		// Without an adapter no sync or handlers are set up, so subclasses test Adapter again
		// before adding their own wiring.
		if (Adapter == null)
		{
			return;
		}

		InitItemsSync();
		
		shotChartViewModel.PlaybackRequested += ShotChartViewModelOnPlaybackRequested;
		shotChartViewModel.ZoneActivated += ShotChartViewModelOnZoneActivated;
	}

	private void InitItemsSync()
	{
		// AutoRefresh re-emits when a row's Tags or Position changes, ToCollection hands
		// SyncPoints the whole current list each time, and results are moved to the main thread
		// before the chart is touched.
		_panel.ItemsProxy.ToObservableChangeSet<ListProxy<CustomerClipRowBaseViewModel>, CustomerClipRowBaseViewModel>()
			.AutoRefresh(x => x.Tags)
			.AutoRefresh(x => x.Position)
			.ToCollection()
			.ObserveOnMainThread(_panel.SchedulerProvider)
			.Subscribe(SyncPoints)
			.DisposeWith(Disposables);
		// Pushes the current rows at once on the calling thread.
		SyncPoints(_panel.ItemsProxy);
	}

	private void SyncPoints(IEnumerable<CustomerClipRowBaseViewModel> items)
	{
		// Only rows that implement IShotChartContent count, and the adapter may drop some of them
		// by returning no point.
		var shotChartContents = items.OfType<IShotChartContent>().ToList();
		ShotChartViewModel.SetShotPoints(shotChartContents
			.Select(i => Adapter.GetShotPoint(i))
			.Where(x => x != null)
			.ToArray());
		// The court is chosen by majority among rows that have a court type. With 5 rows on one
		// court and 3 on another, the first wins. On a tie, the group seen first in the list wins.
		// With no typed rows, Court is left unchanged.
		var grouped = shotChartContents
			.GroupBy(c => Adapter.GetCourtType(c))
			.Where(g => g.Key.HasValue)
			.OrderByDescending(g => g.Count())
			.FirstOrDefault();
		if (grouped != null)
		{
			ShotChartViewModel.Court = grouped.Key!.Value;
		}
	}

	private void ShotChartViewModelOnPlaybackRequested(object? sender, Client.Controls.ShotChart.Events.PlaybackRequestedEventArgs e)
	{
		// Looks in Items rather than ItemsProxy, and does nothing if no row has the requested id.
		var item = _panel.Items.FirstOrDefault(i => i.TransientId == e.SelectedPoint);
		if (item != null)
		{
			_panel.PlayItem(item);
		}
	}

	private void ShotChartViewModelOnZoneActivated(object? sender, Client.Controls.ShotChart.Events.ZoneActivatedEventArgs e)
	{
		// Ids with no matching row in ItemsProxy are dropped, so a zone whose ids all miss opens
		// nothing.
		var clips = ShotChartViewModel.GetShotPointIdsForZoneActivation(e.Title)
			.Select(id => _panel.ItemsProxy.FirstOrDefault(i => i.TransientId == id))
			.Where(clip => clip != null)
			.ToList();

		if (clips.Count == 0)
		{
			return;
		}
		_panel.OpenTransientEditWithClips(e.Title, clips!);
	}

	/// <summary>
	/// The suspension scope is disposed when the method returns, even if action throws.
	/// </summary>
	protected void DoWithSuppressNotification(Action action)
	{
		using var scope = _panel.SelectedItems.SuspendNotifications();
		action();
	}

	protected virtual void Dispose(bool disposing)
	{
		if (disposing)
		{
			ShotChartViewModel.PlaybackRequested -= ShotChartViewModelOnPlaybackRequested;
			ShotChartViewModel.ZoneActivated -= ShotChartViewModelOnZoneActivated;
			Disposables.Dispose();
		}
	}

	public void Dispose()
	{
		// Call the protected virtual method that takes a boolean parameter
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// Maps the chart's point ids to rows and drops unknown ids. In multi-selection, an id already
	/// selected is toggled off, but not while dragging, and a new id is added. For example, with
	/// {a} selected and {a, b} sent, a is removed and b added, while dragging only b is added.
	/// Single selection replaces the whole set.
	/// </summary>
	protected void ApplySelection(HashSet<Guid> currentSelectedItems,
		Pelberia.Client.Controls.ShotChart.Events.SelectedPointsChangedEventArgs args)
	{
		var selectedItems = args.SelectedPoints
			.Select(id => (id, item: _panel.ItemsProxy.FirstOrDefault(i => i.TransientId == id)))
			.Where(x => x.item != null)
			.ToList();
		if (args.IsMultiSelection)
		{
			foreach (var (id, item) in selectedItems)
			{
				if (currentSelectedItems.Contains(id))
				{
					if (!args.IsDragging)
					{
						_panel.SelectedItems.Remove(item);
					}

				}
				else
				{
					_panel.SelectedItems.Add(item);
				}
			}
		}
		else
		{
			_panel.SelectedItems.Clear();
			_panel.SelectedItems.AddRange(selectedItems.Select(x => x.item));
		}
	}
}
