/*
 * Shows one BookmarkView per bookmark in the timeline view model and keeps the views in step with
 * the bookmark collection. The collection is read once at construction and then followed through
 * buffered change notifications. Each view is paired with its view model in a ViewBind, so it can
 * be found, removed and disposed when that bookmark goes away. The last horizontal scroll offset
 * is kept and handed to views created later. Mouse moves go to the last bookmark under the
 * pointer, and the hovered bookmark is tracked so it can be sent MouseLeave.
 */
using System.Reactive.Disposables;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using ReactiveUI;
using Pelberia.Client.Controls.Timeline.ViewModels;
using Pelberia.Client.Controls.Timeline.Views;
using Pelberia.Client.Skia;
using Pelberia.Client.Skia.Extensions;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Primitives;
using SkiaSharp;

namespace Pelberia.Client.Controls.Timeline.Bands;

public class BookmarksBand : PlaybackAwareBand, IHScrollable, IViewWithContextMenu
{
	/// <summary>
	/// Holds every bookmark view with its view model binding; entries are disposed on removal and
	/// when the band is disposed.
	/// </summary>
	private readonly List<ViewBind<BaseTimebarItemViewModel>> _allViewsBindings = [];

	/// <summary>
	/// Null until the first scroll; once set, it is applied to each newly added view.
	/// </summary>
	private double? _scrollOffset;
	/// <summary>
	/// The bookmark that last received MouseMove, used to send MouseLeave when the pointer moves to
	/// another bookmark or off all of them.
	/// </summary>
	private BookmarkView? _hoveredBookmark;
	private readonly TimelineViewModel _dataContext;

	private double AvailablePixels => _dataContext.Timing.ScaledDuration;

	protected override bool UseZIndex => true;

    internal TimeBand? TimeBand { get; set; }

    public BookmarksBand(TimelineViewModel dataContext)
		: base(dataContext)
	{
		_dataContext = dataContext ?? throw new ArgumentNullException(nameof(dataContext));

		// Subscribes before loading the current items; the subscription ends when Disposables is
		// disposed.
		_dataContext.Bookmarks.AggregateBuffer().Subscribe(OnBookmarksChanged).DisposeWith(Disposables);
		DefineViews();

		ZIndex = 3;
	}

	private void OnBookmarksChanged(IList<NotifyCollectionChangedEventArgs> args)
	{
		foreach (var notifyCollectionChangedEventArgs in args)
		{
			switch (notifyCollectionChangedEventArgs.Action)
			{
				case NotifyCollectionChangedAction.Add:
					notifyCollectionChangedEventArgs.NewItems!.OfType<BookmarkViewModel>().ForEach(AddBookmarkViewsForViewModel);
					break;
				case NotifyCollectionChangedAction.Remove:
					notifyCollectionChangedEventArgs.OldItems!.OfType<BookmarkViewModel>().ForEach(RemoveBookmarkViewsForViewModel);
					break;
				case NotifyCollectionChangedAction.Reset:
					{
						// Copies the list first because removal deletes entries from
						// _allViewsBindings while it is enumerated; items are added back only when
						// the args carry ResetItems.
						_allViewsBindings.ToList().ForEach(i => RemoveBookmarkViewsForViewModel(i.ViewModel));
						if (notifyCollectionChangedEventArgs is NotifyCollectionChangedEventArgsWithReset args1) args1.ResetItems?.OfType<BookmarkViewModel>().ForEach(AddBookmarkViewsForViewModel);
						break;
					}
			}
		}
		// One relayout for the whole batch rather than one per change.
		this.InvalidateLayout();
	}

	protected void DefineViews()
	{
		using (SuspendRendering())
		{
			ClearViews();
			_dataContext.Bookmarks.ToListSynced().ForEach(AddBookmarkViewsForViewModel);
		}
	}

	private void AddBookmarkViewsForViewModel(BookmarkViewModel viewModel)
	{
		BookmarkView view = new (_dataContext, viewModel);
		_allViewsBindings.Add(new(viewModel, view));
		AddView(view);
		// Brings a view created after scrolling to the same offset as its siblings.
		if (_scrollOffset.HasValue) view.ScrollHorizontallyByOffset(_scrollOffset.Value);
	}

	private void RemoveBookmarkViewsForViewModel(BaseTimebarItemViewModel viewModel)
	{
		foreach (var bind in _allViewsBindings.Where(v => v.ViewModel == viewModel).ToList())
		{
			if (Children.Contains(bind.AssociatedView)) RemoveView(bind.AssociatedView);
			bind.AssociatedView.Dispose();
			bind.Dispose();
			_allViewsBindings.Remove(bind);
		}
	}

	protected override void LayoutChildren(SKRect available)
	{
		// Skips layout when there is nothing to place or the scaled duration is zero or negative.
		if (!Children.Any() || AvailablePixels <= 0) return;
		foreach (var view in Children)
		{
			view.Layout(new (available.Left, 0, available.Width, available.Height));
		}
	}

	public void ScrollHorizontallyByOffset(double offset)
	{
		_scrollOffset = offset;
		foreach (var view in Children.OfType<IHScrollable>())
		{
			view.ScrollHorizontallyByOffset(offset);
		}
	}

	protected override void Dispose(bool disposing)
	{
		base.Dispose(disposing);

		if (disposing) _allViewsBindings.ForEach(vb => { vb.AssociatedView.Dispose(); vb.Dispose(); });
	}

	public override void MouseMove(MouseEventData eventData)
	{
		var hoveredBookmark = GetTopmostHitBookmark(eventData);

		if (hoveredBookmark is not null)
		{
			hoveredBookmark.MouseMove(eventData);

			if (_hoveredBookmark is not null && _hoveredBookmark != hoveredBookmark)
			{
				_hoveredBookmark.MouseLeave(eventData);
			}
			
			_hoveredBookmark = hoveredBookmark;
		}
		else if (_hoveredBookmark is not null)
		{
			_hoveredBookmark.MouseLeave(eventData);
			_hoveredBookmark = null;
		}
	}

	public override void MouseLeave(MouseEventData eventData)
	{
		// Returns when nothing is hovered or the hovered bookmark is being dragged, so a drag
		// keeps its hover state after the pointer leaves the band.
		if (_hoveredBookmark is not {IsDragging: false}) return;
		_hoveredBookmark.MouseLeave(eventData);
		_hoveredBookmark = null;
	}

	private BookmarkView? GetTopmostHitBookmark(MouseEventData eventData)
	{
		// A pointer inside the TimeBand blocks bookmark hits, so bookmarks under it get neither
		// hover nor context menu data.
		if (TimeBand?.HitTest(eventData.Location, out var hitPoint) is true && hitPoint == ShapePartHit.Inside)
			return null;

		var hitBookmarks = GetHitBookmarks(eventData.Location);
		return hitBookmarks.LastOrDefault();
	}

	private List<BookmarkView> GetHitBookmarks(SKPoint location)
	{
		var hitBookmarks = new List<BookmarkView>();

		foreach (var bookmark in Children.OfType<BookmarkView>())
		{
			if (bookmark.HitTest(location, out var hitPoint) && hitPoint != ShapePartHit.None)
				hitBookmarks.Add(bookmark);
		}

		return hitBookmarks;
	}

	public override bool HitTest(SKPoint location, out ShapePartHit hitPoint)
	{
		// Unlike the base frame test, this band reports a hit only when one of its children is
		// hit.
		if (this.HitTestChildFirstOrDefault<IHitTestable>(location, out hitPoint) is not null) return true;

		hitPoint = ShapePartHit.None;
		return false;
	}

	public object? GetDataItemHit(MouseEventData eventData)
	{
		return GetTopmostHitBookmark(eventData)?.ViewModel;
	}
}
