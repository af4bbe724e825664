/*
 * Handles the playlist panel's row-details events and wires its reactive subscriptions. Loading a
 * details presenter shows the context menu of the first selected clip row and scrolls the grid to
 * it, and unloading hides the menus of rows that are no longer selected. A shared stream watches
 * the clip rows, sorted by OutPoint, and moves the central timeline when a single selected row
 * changes while playback is paused. Every subscription is added to _compositeDisposable, and the
 * timeline work runs under _lock.
 */
using System;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Interactivity;
using Avalonia.Media;
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Common;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using System.Linq;
using System.Reactive;

namespace Pelberia.Editor.View.Panels;

public partial class PlaylistPanel: PanelBase<PlaylistPanelViewModel, CustomerClipRowBaseViewModel>, IDisposable
{
	private void RowDetailsPresenter_OnLoaded(object sender, RoutedEventArgs e)
	{		
		PresentContextMenu();
	}

	private void RowDetailsPresenter_OnUnloaded(object sender, RoutedEventArgs e)
	{
		DismantContextMenu();
	}

	private void RowDetailsPresenter_PointerMoved(object sender, global::Avalonia.Input.PointerEventArgs e)
	{
		var presenter = sender as Control;

		// The explicit-hidden flag is cleared only for a selected clip row, and only when
		// IsInContactRect holds for the current pointer point.
		if (presenter is { DataContext: CustomerClipRowViewModel { IsSelected: true } vm } &&
			e.GetCurrentPoint(null).IsInContactRect())
		{
			vm.IsDetailsHiddenExplicitly = false;
		}
	}

	private void PresentContextMenu()
	{
		foreach (var item in ContextMenus)
		{
			// A menu without a clip row, or whose row is not in _items, is skipped and the scan
			// goes on with later menus.
			if (item.DataContext is not CustomerClipRowViewModel row) continue;
			// Rows are matched with Equals, so a menu's row can be a different instance than the
			// one in _items.
			var tableItem = _items.FirstOrDefault(x => row.Equals(x));
			if (tableItem == null) continue;
			// The loop stops at the first selected match, so each call shows at most one menu.
			if (tableItem.IsSelected)
			{
				item.IsVisible = true;
				DataGrid.ScrollIntoView(tableItem, null);
				break;
			}
		}
	}

	private void DismantContextMenu()
	{
		foreach (var menu in ContextMenus)
		{
			if (menu.DataContext is not CustomerClipRowViewModel clipRow) continue;
			// Menus of rows that are still selected stay visible. Menus whose DataContext is not a
			// clip row are never touched.
			if (_items.Any(updateRow => clipRow.Equals(updateRow) && updateRow.IsSelected))
			{
				continue;
			}
			menu.IsVisible = false;
		}
	}

	private void CreateAdditionalObservables(ObservableCollectionExtended<CustomerClipRowViewModel> items)
	{
		_updateSubscription = ViewModel!.TimelinePosition
			.ObserveOn(RxApp.MainThreadScheduler)
			.Do(_ => { lock (_lock) _visibilityCache.Clear(); })
			.DisposeWith(_compositeDisposable);

		// Publish shares one subscription between the value stream and the buffer boundaries
		// below.
		_jumpToPositionSharingStreamHandler = items
			.Sort(SortExpressionComparer<CustomerClipRowViewModel>.Ascending(x => x.OutPoint))
			.MergeChanges()
			.Publish(
				shareObservableStream => Observable.Merge(
					shareObservableStream.WhenValueChanged(vm => vm.OutPoint),
					shareObservableStream
				)
				.Where(clipRow => (
						clipRow is { IsSelected: true, IsTrimsActivated: true } &&
						(ViewModel.TimelinePosition.Value == clipRow.OutPoint || ViewModel.TimelinePosition.Value == clipRow.InPoint))
						|| !clipRow.IsSelected
				)
				.Buffer(shareObservableStream.MergeMany(clipRow => clipRow.WhenAnyValue(e => e.IsSelected)))
				.Where(collectedRows =>
				{
					// A batch of one selected row passes while paused. A batch of two rows, or of
					// an unselected row, is dropped.
					lock (_lock)
						return collectedRows.Count <= 1 && collectedRows.SingleOrDefault()?.IsSelected is true && ViewModel.PlaybackState.State is PlaybackState.Paused;
				})
				.WithLatestFrom(ViewModel.TimelinePosition,
					static (changes, position) => (changes, position))
				.ObserveOn(RxApp.MainThreadScheduler)
				.Do(elements =>
					{					
						// Disposing this scope at the end of the lambda keeps the redirect from
						// syncing the selection outward.
						using var suppress = _selectionSyncService.SuppressOutboundSyncScope();
						lock (_lock)
						{
							RedirectCentralTimelineOnSelection(DataGrid, elements.Item2);
						}
					},
					err => { }
				)
		)
		.DisposeWith(_compositeDisposable);							
	}

	protected override void InitializeComponent()
	{
		base.InitializeComponent();

		var playlistDataGrid = (PlaylistDataGrid)DataGrid;

		_dataGridCornerButtonManager = new DataGridCornerButtonManager(DataGrid);

		playlistDataGrid.Items.CollectionChanged += Items_CollectionChanged;

		playlistDataGrid.GridState.RegisterDataGridColumns(
			DataGridColumn.IndexProperty,
			AttachedDataGridColumns.IsRootColumnProperty);

		ViewModel?.Size.SubscribeAndDisposeWith(ViewportSize, _compositeDisposable);
		ViewModel?.HorizontalOffset.SubscribeAndDisposeWith(HorizontalOffset, _compositeDisposable);
		ViewModel?.SelectedCompositeInPoint.SubscribeAndDisposeWith(_selectedCompositeInPointSubject, _compositeDisposable);
		ViewModel?.SelectedCompositeOutPoint.SubscribeAndDisposeWith(_selectedCompositeOutPointSubject, _compositeDisposable);

		_dataGridCornerButtonManager.Attach();
	}

	protected override BindingDisposable? FillBindingCompositeDisposableHandler(CompositeDisposable _)
	{
		var playlistDataGrid = (PlaylistDataGrid)DataGrid;
		// This cast throws if Items is not this collection type.
		var customerClips = (ObservableCollectionExtended<CustomerClipRowViewModel>)playlistDataGrid.Items;

		ViewModel!.CustomerTrackTimelineRow.DisplayRange.SubscribeAndDisposeWith(DisplayRange, _compositeDisposable);

		CreateAdditionalObservables(customerClips);
		
		return default;
	}

	protected override void FillPropertyCompositeDisposableHandler(CompositeDisposable _)
	{
		ImportToolTip.Bind(ToolTip.TipProperty, ViewModel, HasClips, (hasClips) =>
		{
			return !hasClips
				? "Playlist is empty. Add clips"
				: "Add more clips";
		});
	}

	public PlaylistPanel()
	{
		InitializeComponent();
	}
}
