/*
 * Shows one row view per timeline row view model in a single-column grid, and routes scrolling,
 * hovering, clicking, selecting and drag-and-drop to the rows and the incident views inside them.
 * The constructor numbers the rows from 1, sets up the layout, subscribes to buffered changes of
 * the row collection, adds the views and places each row at its visible index. The same placement
 * runs again when rows are added, removed, collapsed or hidden. Mouse presses are resolved to a
 * hit selection state by GetHitViewSelectionState and passed to the shared selection manager. Drag
 * feedback lives in two DragDropFeedbackData objects that DragOver clears and then refills for
 * either a row drop or an incident drop.
 */
using ReactiveUI;
using SkiaSharp;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Timeline.Operations;
using Pelberia.Client.Controls.Timeline.Styles;
using Pelberia.Client.Controls.Timeline.ViewModels;
using Pelberia.Client.Controls.Timeline.Views;
using Pelberia.Client.Skia;
using Pelberia.Client.Skia.Extensions;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Layout.Brushes;
using Pelberia.Client.Skia.Operations;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Services;
using System;
using System.Reactive.Disposables;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;

namespace Pelberia.Client.Controls.Timeline;

internal partial class ContentBand : Grid, IHScrollable, IVScrollable, IMeasurable, IHitTestable, IMouseInteractive, IClickable, IOperationProvider, IDragInteractive, IViewWithContextMenu
{
	/// <summary>
	/// Receives MouseDown with the hit selection state and receives MouseUp; unlike the other
	/// constructor arguments it is stored without a null check.
	/// </summary>
	private readonly SelectionManager _selectionManager;

	/// <summary>
	/// Both offsets are stored so that LayoutChildren can apply them again after every layout pass,
	/// including to views added since the last scroll.
	/// </summary>
	private double _hScrollOffset;
	private double _vScrollOffset;

	/// <summary>
	/// Backing field for MouseOverRow; the setter keeps IsMouseOver true on at most one row at a
	/// time.
	/// </summary>
	private RowViewModel? _mouseOverRow;

	protected BaseTimelineViewModel DataContext { get; }
	protected INativeHost NativeHost { get; }

	/// <summary>
	/// Read from the first row view, so every row is taken to share its column layout; -1 when
	/// there are no row views.
	/// </summary>
	private int SplitterColumnIndex => Children.OfType<RowView>().FirstOrDefault()?.SplitterColumnIndex ?? -1;

	/// <summary>
	/// Compared with the column of a hit box before a rectangular selection starts inside rows; -1
	/// when no row view exists.
	/// </summary>
	private int ContentColumnIndex => Children.OfType<RowView>().FirstOrDefault()?.IncidentsColumnIndex ?? -1;


	internal event Action? RowsChanged;

	private RowViewModel? MouseOverRow
	{
		get => _mouseOverRow;
		// Clears the flag on the previous row before setting it on the new one, and invalidates
		// even when the same row is assigned again.
		set
		{
			if (_mouseOverRow != null)
				_mouseOverRow.IsMouseOver = false;

			_mouseOverRow = value;

			if (_mouseOverRow != null)
				_mouseOverRow.IsMouseOver = true;

			Invalidate();
		}
	}

	/// <summary>
	/// The last child that received MouseMove, kept so that it gets MouseLeave once the pointer
	/// reaches another control or nothing.
	/// </summary>
	private IMouseInteractive? MouseOverInteractive { get; set; }

	/// <summary>
	/// Yields each visible container child followed by its direct children, one level deep and
	/// parent first. Hidden containers and everything inside them are skipped. Hit tests rely on
	/// this order: FirstOrDefault picks the earliest match, while Reverse().FirstOrDefault picks a
	/// child before its container.
	/// </summary>
	private IEnumerable<View> ContentChildren
	{
		get
		{
			foreach (var rootChild in Children.OfType<Pelberia.Client.Skia.Layout.Container>().Where(c => !c.Hidden))
			{
				yield return rootChild;

				foreach (var child in rootChild.Children)
					yield return child;
			}
		}
	}

	/// <summary>
	/// Taken from the first row view; with no rows it falls back to the minimum time-indicator
	/// column width plus the view model's extra header space.
	/// </summary>
	private double HeaderWidth
	{
		get
		{
			var firstRow = Children.OfType<RowView>().FirstOrDefault();

			if (firstRow == null)
				return Style.Sizing.Composition.TimeIndicatorMinColumnWidth + DataContext.HeaderExtraHorizontalSpace;

			return firstRow.HeaderWidth;
		}
	}

	/// <summary>
	/// Row drop feedback is internal so that other timeline code can read it; incident feedback is
	/// drawn by the IncidentDropFeedbackView added in DefineViews.
	/// </summary>
	internal readonly DragDropFeedbackData RowDragData = new();
	private readonly DragDropFeedbackData _incidentDragData = new();

	public ContentBand(BaseTimelineViewModel dataContext, INativeHost host, SelectionManager selectionManager)
	{
		DataContext = dataContext ?? throw new ArgumentNullException(nameof(dataContext));
		NativeHost = host ?? throw new ArgumentNullException(nameof(host));

		_selectionManager = selectionManager;

		// Indices start at 1, so three rows get 1, 2 and 3. RebuildRowPositions sorts views by
		// this index, and TicklineScopeToRow stores it, so it must be set before the views are
		// placed.
		uint rIndex = 1;
		DataContext.Rows.ForEach(r => r.Index = rIndex++);

		DefineLayout();

		// Collection changes arrive as buffered batches; the subscription is disposed together
		// with the band.
		DataContext.Rows
			.AggregateBuffer()
			.Subscribe(OnRowsCollectionChanged)
			.DisposeWith(Disposables);

		DefineViews();
		// DefineViews puts each row at its collection position, and this call then moves it to its
		// visible position.
		RebuildRowPositions();

		// Each of these handlers is detached again in Dispose.
		DataContext.IncidentActivated += OnIncidentChanged;
		DataContext.RowActivated += OnRowChanged;
		DataContext.PositionedChanged += OnPositionedChanged;
		DataContext.RowCollapsedOrHiddenChanged += OnRowCollapsedOrHiddenChanged;
		DataContext.FlaggedRowColorsChanged += OnFlaggedRowColorsChanged;
	}

	/// <summary>
	/// Keeps one row view per row view model: views of removed rows go, added rows get a view, and
	/// the rows are renumbered and placed again.
	/// </summary>
	private void OnRowsCollectionChanged(IList<System.Collections.Specialized.NotifyCollectionChangedEventArgs> args)
	{
		// The event arguments are not read. Instead, the current views are compared with the
		// collection: views whose model is gone are removed and models without a view get one.
		// Rendering stays suspended and the layout lock is held while children change, so a render
		// never sees half-updated rows.
		using (SuspendRendering())
		lock (SyncLayoutChildren)
		{
			var rowViews = Children.OfType<RowView>().ToArray();
			foreach (var view in rowViews.Where(v => !DataContext.Rows.Contains(v.DataContext)))
				RemoveView(view);

			// Built from the views taken before any removal, so a model that already has a view
			// never gets a second one.
			var shown = rowViews.Select(v => v.DataContext).ToHashSet();
			// New views start at column 0 and row 0; RebuildRowPositions below gives them their
			// real grid row.
			foreach (var viewModel in DataContext.Rows.Where(r => !shown.Contains(r)).ToArray())
				AddRowView(GetRowView(viewModel), viewModel, 0, 0);

			uint rIndex = 1;
			DataContext.Rows.ForEach(r => r.Index = rIndex++);

			var r = RebuildRowPositions();
			// One fixed-height definition per visible grid slot; with no slots, a single star row
			// fills the band so the grid still has a row.
			RowDefinitions = r > 0 ?
				Enumerable.Repeat(Definition.Points(Style.Sizing.Content.RowHeight), r) :
				new[] { Definition.Stars(1) };

			LayoutChildren(LayoutFrame);
		}

		Invalidate();
	}

	private void OnFlaggedRowColorsChanged()
	{
		Invalidate();
	}

	private void OnRowCollapsedOrHiddenChanged(RowCollapsedOrHiddenChangedEventArgs args)
	{
		using (SuspendRendering())
		lock (SyncLayoutChildren)
		{
			// Placement is rebuilt first, so the visible counts used below already reflect the new
			// state.
			var r = RebuildRowPositions();

			RowDefinitions = r > 0 ?
				Enumerable.Repeat(Definition.Points(Style.Sizing.Content.RowHeight), r) :
				new[] { Definition.Stars(1) };

			LayoutChildren(LayoutFrame);
		}

		// Continues only when either flag is false, that is when the row was expanded or shown, so
		// the view can scroll to reveal the sub-rows.
		if (args.IsCollapsed != false && args.IsHidden != false)
			return;

		// The 1-based visible position of the changed row. Example: Index values 1 to 5 with row 2
		// hidden and RowIndex 4 leave visible rows 1 and 3 before it, so the result is 3.
		var rowIndex = DataContext.Rows.Count(r => r.Index < args.RowIndex && r.IsVisible) + 1;
		// Since Index is 1-based, skipping RowIndex items starts at the row right after the
		// changed one. From there it counts the consecutive visible rows that are nested deeper
		// than the changed row.
		var sublevel = DataContext.Rows.Skip((int)args.RowIndex).TakeWhile(r => r.IsVisible && r.Level > args.RowLevel).Count();

		DataContext.ScrollToExpandedSubRow(rowIndex, sublevel);
	}

	/// <summary>
	/// Sets each row's grid row to the number of visible rows that come before it in Index order,
	/// and returns the number of grid rows needed. Example: rows 1, 2 and 3 with row 2 hidden give
	/// row 1 slot 0, row 2 slot 0 (every hidden row gets 0, and its view is hidden) and row 3 slot
	/// 1, so the result is 2. With no rows it returns 0.
	/// </summary>
	private int RebuildRowPositions()
	{
		var positionedChildren = Positions.Where(p => p.View is RowView).ToArray();
		var rows = Positions.Select(p => p.View).OfType<RowView>().OrderBy(r => r.DataContext.Index).ToArray();

		int GetVisibilityIndex(RowViewModel rowViewModel)
		{
			if (!rowViewModel.IsVisible) return 0;
			return rows.TakeWhile(rw => rw.DataContext != rowViewModel).Where(rw => rw.DataContext.IsVisible).Count();
		}

		var maxVisibleIndex = 0;

		foreach (var wtf in positionedChildren)
		{
			wtf.Row = GetVisibilityIndex((wtf.View as RowView)!.DataContext);

			if (wtf.Row + wtf.RowSpan > maxVisibleIndex)
				maxVisibleIndex = wtf.Row + wtf.RowSpan;
		}

		return maxVisibleIndex;
	}

	private void OnIncidentChanged(object? sender, BaseTimelineViewModel.IncidentActivatedEventArgs e)
	{
		// A reselection of the same incident leaves the tickline scope as it is.
		if (e.Reselect)
			return;

		UpdateTicklineScopeToSelectedIncident(new PositionInfo(DataContext.Timing.Position, false, DataContext.ActivatedIncident));
	}

	private void OnRowChanged()
	{
		// ActivatedRow is taken to be set when RowActivated fires. When the row has no incidents,
		// the incident passed is null and the scope is left unchanged.
		UpdateTicklineScopeToSelectedIncident(new PositionInfo(DataContext.Timing.Position, false, DataContext.ActivatedRow!.Incidents.FirstOrDefault()));
	}

	private void OnPositionedChanged(PositionInfo info)
	{
		// A position change clears the activated row before the scope follows the incident at the
		// new position.
		DataContext.ActivatedRow = null;
		UpdateTicklineScopeToSelectedIncident(info);
	}

	private void AddRowView(RowView view, RowViewModel viewModel, int column, int row, int columnSpan = 1, int rowSpan = 1)
	{
		// The visibility subscription lives as long as this band's disposables.
		viewModel
			.WhenAnyValue(x => x.IsVisible)
			.Subscribe(visible => view.Hidden = !visible)
			.DisposeWith(Disposables);

		AddView(view, column, row, columnSpan, rowSpan);
	}

	/// <summary>
	/// Subclasses can override this to supply another row view; the default is a hoverable one.
	/// </summary>
	protected virtual RowView GetRowView(RowViewModel rowViewModel)
	{
		return new HoverableRowView(DataContext, rowViewModel, NativeHost);
	}


	private void DefineLayout()
	{
		Borders = BorderSides.Left | BorderSides.Top | BorderSides.Right | BorderSides.Bottom;
		LinesBrush = new ColorBrush(TimelineStyles.GridLinesColor);
		RowSpacing = Style.Sizing.Content.RowSpacing;

		// Rows.Count chooses between fixed and star rows, but the number of fixed rows comes from
		// VisibleRowsCount.
		RowDefinitions = DataContext.Rows.Count > 0 ?
			Enumerable.Repeat(Definition.Points(Style.Sizing.Content.RowHeight), DataContext.VisibleRowsCount) :
			new[] { Definition.Stars(1) };

		// A single star column: every row view sits in column 0 and its own grid splits header and
		// content.
		ColumnDefinitions = [
			Definition.Stars(1)
		];
	}

	protected override void Dispose(bool disposing)
	{
		base.Dispose(disposing);

		if (disposing)
		{
			// Detaching these keeps the view model from calling into a disposed band.
			DataContext.IncidentActivated -= OnIncidentChanged;
			DataContext.RowActivated -= OnRowChanged;
			DataContext.PositionedChanged -= OnPositionedChanged;
			DataContext.RowCollapsedOrHiddenChanged -= OnRowCollapsedOrHiddenChanged;
			DataContext.FlaggedRowColorsChanged -= OnFlaggedRowColorsChanged;
		}
	}

	private void DefineViews()
	{
		var rowCount = DataContext.Rows.Count;

		using (SuspendRendering())
		{
			for (int i = 0; i < rowCount; i++)
			{
				// Rows are added at their collection position i; the constructor calls
				// RebuildRowPositions afterwards to apply the visible indices.
				var viewModel = DataContext.Rows.ElementAt(i);

				AddRowView(GetRowView(viewModel), viewModel, 0, i);
			}

			// The high ZIndex values keep the drop feedback and the rectangular selection above
			// the rows, with the selection highest.
			AddView(new Views.IncidentDropFeedbackView(_incidentDragData)
			{
				Fill = TimelineStyles.DropIndicatorBrush,
				ZIndex = 99
			});

			AddView(new RectangularSelectionView(DataContext.RectangularSelection, TimelineStyles.RectangularSelectionStrokeColor, TimelineStyles.RectangularSelectionFillColor)
			{
				ZIndex = 100
			});
		}
	}

	protected override SKRect GetRenderClipBounds()
	{
		var clipBounds = AbsoluteFrame;

		// Grows the clip by one unit on each side, so lines drawn exactly on the frame edge, such
		// as the four borders set in DefineLayout, are not cut off.
		clipBounds.Inflate(1f, 1f);

		return clipBounds;
	}

	protected override void LayoutChildren(SKRect available)
	{
		// Offsets are applied again before the base layout runs, so children that were added or
		// moved keep the current scroll position.
		ScrollHorizontallyByOffset(_hScrollOffset);
		ScrollVerticallyByOffset(_vScrollOffset);

		base.LayoutChildren(available);
	}

	public void ScrollHorizontallyByOffset(double offset)
	{
		_hScrollOffset = offset;

		// Goes to the nested content children, whereas the vertical offset in the next method only
		// goes to direct children.
		foreach (var child in ContentChildren.OfType<IHScrollable>())
			child.ScrollHorizontallyByOffset(offset);

		Invalidate();
	}

	public void ScrollVerticallyByOffset(double offset)
	{
		_vScrollOffset = offset;

		Children.OfType<IVScrollable>()
			.ForEach(v => v.ScrollVerticallyByOffset(offset));

		// The number of visible rows that fit in the control (the remaining ones should be off screen)
		var visibleRowsCapacity = Convert.ToInt32(Math.Floor(LayoutFrame.Height / (Style.Sizing.Content.RowHeight + Style.Sizing.Content.RowSpacing)));

		// The maximum row at which we start displaying our data. so if we have 10 rows, but can only display 8 starting
		// at the 5th - the maximum row of which is 8-5 == 3
		var vscrollMaxRowOffset = (ushort)Math.Max(DataContext.VisibleRowsCount - visibleRowsCapacity, 0);

		// Only adjust scroll offset if it is greater than 0 (scrolling down) and < than vscrollMaxRow which indicates we have a vscroll bar and and can scroll
		if (vscrollMaxRowOffset > 0)
		{
			// vertical parts of the row representing the vertical scroll offset
			DataContext.VSrollStartingRow = Convert.ToUInt16(Math.Ceiling(Math.Abs(_vScrollOffset) / (Style.Sizing.Content.RowHeight + Style.Sizing.Content.RowSpacing)));

			// Clamps the starting row to the largest valid value; with a maximum of 2, an offset
			// of -60 (3 rows) becomes 2.
			DataContext.VSrollStartingRow = Math.Min(vscrollMaxRowOffset, DataContext.VSrollStartingRow);
		}

		// Gridlines are composed with the vertical offset, so they must be rebuilt on every
		// vertical scroll.
		InvalidateGridlines();
		Invalidate();
	}

	protected override SKPath? ComposeGridlinesPath(List<SKRect> gridlines)
	{
		// The line thickness is 1 / density, kept between 0.5 and 1. Density 1 gives 1, 1.5 gives
		// about 0.67, and 3 gives 1/3, which is raised to 0.5.
		var unit = Math.Min(1f, Math.Max(1f / Density.Global, .5f)); 
		var gridlinesPath = new SKPath();

		foreach (var gridline in gridlines)
		{
			// Converts the gridline to absolute coordinates and shifts it by the vertical scroll,
			// so the lines move with the rows.
			var gridlinePosition = AbsoluteFrame.Location + gridline.Location + new SKPoint(0, (float)_vScrollOffset);

			// Compensate for snapping to pixels at fractional scale factors and avoid snapping to zero height 
			var height = Math.Min(unit, gridline.Height);
			// Centres the thinner line inside the original band. Example: a 5-unit gridline with a
			// unit of 1 becomes 1 high and moves down by 2.
			var y = gridlinePosition.Y + (gridline.Height - height) / 2;

			gridlinesPath.AddRect(SKRect.Create(gridlinePosition.X, y, gridline.Width, height));
		}

		return gridlinesPath;
	}

	public bool HitTest(SKPoint location, out ShapePartHit hitPoint)
	{
		// The whole band is a hit target; the finer choice between rows and incidents is made by
		// the other hit-test helpers.
		if (AbsoluteFrame.Contains(location))
		{
			hitPoint = ShapePartHit.Inside;
			return true;
		}

		hitPoint = ShapePartHit.None;
		return false;
	}

	public void Click(MouseEventData location)
	{
	}

	/// <summary>
	/// Header resizing wins over selection; null means neither applies at this location.
	/// </summary>
	public IOperation? GetOperation(MouseEventData eventData)
	{
		if (TryGetHeaderResizeOperation(eventData, out var headerResizeOperation))
			return headerResizeOperation;

		if (TryGetIncidentSelectionOperation(eventData, out var selectionOperation))
			return selectionOperation;

		return null;
	}

	private bool TryGetHeaderResizeOperation(MouseEventData eventData, out IOperation? operation)
	{
		operation = null;

		// SplitterView element will only be hit when the eventData is within its bounds.
		// But since the SplitterView drags its Left Edge, we need an additional range check.
		if (ContentChildren.OfType<GridSplitterView>().Reverse().FirstOrDefault(x => x.HitTest(eventData.Location, out _)) is null) 
			return false;

		// The drag range is the maximum name column width minus the minimum. Convert.ToUInt16
		// throws if that difference does not fit in 0 to 65535.
		operation = new GridColumnResizeOperation(eventData.Location, Convert.ToUInt16(Style.Sizing.Composition.NameColumnMaxWidth - Style.Sizing.Composition.NameColumnMinWidth), DataContext, NativeHost);

		return true;
	}

	private bool TryGetIncidentSelectionOperation(MouseEventData eventData, out IOperation? operation)
	{
		operation = null;

		// The first hit TrackableBox decides whether the press is inside a row or on the
		// background.
		var hitView = ContentChildren.OfType<TrackableBox>().FirstOrDefault(x => x.HitTest(eventData.Location, out _));

		if (hitView == null) // we've hit a non-selectable background (at the right of all rows, or below incidents' drawn area)
			return TryGetSelectionOperationOutsideRows(eventData, out operation);


		return TryGetSelectionOperationInsideRows(eventData, hitView, out operation);
	}

	private bool TryGetSelectionOperationOutsideRows(MouseEventData eventData, out IOperation? operation)
	{
		operation = null;

		// Selection outside rows uses the whole band except the header strip, and it covers all
		// incidents.
		var area = GetAreaWithoutHeaders();

		// Do not select when clicking on the headers
		if (!area.Contains(eventData.Location))
			return false;

		// Do not select when clicking on a group handle to an AllClips row
		if (TryGetFirstClipsRowGroupHandleHit(eventData.Location, out var _))
			return false;


		var orderedIncidents = GetOrderedIncidents();

		operation = SetupIncidentSelectionOperation(orderedIncidents, area);

		return true;
	}

	private bool TryGetSelectionOperationInsideRows(MouseEventData eventData, TrackableBox hitView, out IOperation? operation)
	{
		operation = null;

		// Only a box in its parent grid's content column can start a selection; presses in header
		// or splitter columns return false.
		if ((hitView.Parent as Grid)?.GetColumnForChild(hitView) != ContentColumnIndex)
			return false;

		var orderedIncidents = GetOrderedIncidents();

		// Do not select when clicking on a group handle
		if (TryGetFirstClipsRowGroupHandleHit(eventData.Location, out var _))
			return false;

		// The list is in ascending ZIndex, so LastOrDefault finds the topmost hit incident.
		// Pressing on an incident never starts a rectangular selection; pressing on empty row
		// content does.
		if (orderedIncidents.LastOrDefault(x => x.HitTest(eventData.Location, out _)) is not null)
		{
			Click(eventData);
			return false;
		}

		operation = SetupIncidentSelectionOperation(orderedIncidents, GetAreaWithoutHeaders());

		return true;
	}

	private SKRect GetAreaWithoutHeaders()
	{
		var area = GetAbsoluteFrame();

		// Only the left edge moves, to one past the header width; the other edges stay those of
		// the absolute frame.
		area.Left = (float)HeaderWidth + 1; // If we also add 1 pixel here, it covers up most selections for some reason.

		return area;
	}

	private List<IncidentView> GetOrderedIncidents()
	{
		// Ascending ZIndex order; callers use LastOrDefault on this list when they need the
		// topmost view.
		return ContentChildren.OfType<IncidentView>().OrderBy(x => x.ZIndex).ToList();
	}

	private IOperation SetupIncidentSelectionOperation(List<IncidentView> orderedIncidents, SKRect area)
	{
		// The selection model is limited to the header-free area, and the auto scroller works
		// within the same area.
		DataContext.RectangularSelection.DrawingArea = area;

		// Only incidents that implement IGraphicallySelectable take part in the rectangular
		// selection.
		var selectables = orderedIncidents.OfType<IGraphicallySelectable>().ToList();
		var selectionUpdater = new SelectablesUpdater(selectables);
		var autoScroller = new AutoScroller(area, DataContext.Scroll, 10, 10, 100);

		return new IncidentSelectionOperation(DataContext.RectangularSelection, selectionUpdater, autoScroller);
	}

	public bool CanOperate(MouseEventData eventData)
	{
		// Always true; GetOperation can still return null when nothing applies.
		return true;
	}

	public bool CanInitiateDrag(DragEventData args)
	{
		// The topmost hit incident decides on its own: dragging is allowed when it is selected or
		// allows dragging while unselected.
		var hitIncident = ContentChildren.OfType<IncidentView>().OrderByDescending(x => x.ZIndex).FirstOrDefault(x => x.HitTest(args.Location, out _));

		if (hitIncident != null)
			return hitIncident.Data.IsSelected || hitIncident.Data.CanInitiateDragWhenUnselected;


		// Otherwise a row can be dragged from its header area, but not from the splitter column,
		// and only when the row is selected.
		if (args.Location.X <= HeaderWidth && ContentChildren.OfType<TrackableBox>().FirstOrDefault(x => x.HitTest(args.Location, out _)) is TrackableBox v &&
			(v.Parent as Grid)?.GetColumnForChild(v) != SplitterColumnIndex)
		{
			return GetRowModelForView(v)?.IsSelected == true;
		}

		return false;
	}

	public void DragEnter(DragEventData dragData)
	{
		// Drags from other sources leave the feedback as it is.
		if (dragData is not TimelineDragEventData timelineData) // Not our drag data. Do nothing.
			return;

		if (timelineData.IsRow)
		{
			// For row drags the first hit TrackableBox becomes the hovered target.
			if (ContentChildren.OfType<TrackableBox>().FirstOrDefault(x => x.HitTest(dragData.Location, out _)) is not TrackableBox hitView) // Do not update/new feedback when no valid target is hit.
				return;

			RowDragData.OriginatorInfo = timelineData.DragDataFeedback;

			RowDragData.Location = dragData.Location;
			RowDragData.State = DragDropState.Hovered;
			RowDragData.HoveredView = hitView;
		}
		else
		{
			// For incident drags the topmost hit incident is the target.
			var hitIncident = ContentChildren.OfType<IncidentView>().OrderByDescending(x => x.ZIndex).FirstOrDefault(x => x.HitTest(dragData.Location, out _));

			if (hitIncident == null) // Do not update/new feedback when no incident is hit.
				return;

			_incidentDragData.OriginatorInfo = timelineData.DragDataFeedback;
			_incidentDragData.Location = dragData.Location;
			_incidentDragData.State = DragDropState.Hovered;
			_incidentDragData.HoveredView = hitIncident;
		}
	}

	public DropData? DragOver(DragEventData dragData)
	{
		// Both feedbacks are cleared on every move, and at most one of them is filled again below.
		RowDragData.Reset(); 
		_incidentDragData.Reset();

		switch (dragData)
		{
			case TimelineDragEventData timelineData:
				// Example: 4 visible rows with a 20-unit height and 5-unit spacing take 100 units,
				// so a drop more than 100 below the top counts as a row drop, as does any drop
				// left of the header width.
				var visibleRowsHeight = DataContext.VisibleRowsCount * (Style.Sizing.Content.RowHeight + Style.Sizing.Content.RowSpacing);

				var isRowDrop = dragData.Location.X < HeaderWidth || 
					dragData.Location.Y > LayoutFrame.Top + visibleRowsHeight;

				// With no rows there is no target to compute, so the drop goes inside without
				// feedback.
				if (DataContext.Rows?.Any() != true)
					return new DropData(DropPosition.Inside, isRowDrop);

				var dropData = isRowDrop ? DroppingRow(timelineData) : DroppingIncident(timelineData);

				// A rejected drop clears the feedback but still returns the computed drop data.
				if (!timelineData.CanAcceptDrop(dropData))
				{
					RowDragData.Reset();
					_incidentDragData.Reset();
				}

				return dropData;

			// Asset drags are always accepted as a row drop inside the band.
			case AssetDragEventData _:
				return new DropData(DropPosition.Inside, true);
		}

		return null;
	}

	private DropData DroppingIncident(TimelineDragEventData dragData)
	{
		View? view = null;

		// This lookup searches only direct children; when it finds nothing, the hit TrackableBox
		// and its row are used instead.
		var targetIncident = Children.OfType<IncidentView>().FirstOrDefault(x => x.HitTest(dragData.Location, out _));
		var targetModel = (RowViewModel?)null;
		var targetPosition = DropPosition.Before;

		// No incident being hit, but let's see if there is a hit TrackableBox instance
		// The view hits we derive from are drop targets as well as providing visual feedback
		if (targetIncident == null)
		{
			view = ContentChildren.OfType<TrackableBox>().FirstOrDefault(x => x.HitTest(dragData.Location, out _));
			targetModel = GetRowModelForView(view);
		}


		// If a valid row is hit, let's calculate whether we should insert before or after an incident nearest to the hit location
		if (targetModel != null && view!.Parent is Pelberia.Client.Skia.Layout.Container c)
		{
			// The nearest incident in the hit box's container is chosen by horizontal midpoint
			// distance. Example: midpoints at 100 and 200 with the pointer at 170 give distances
			// 70 and 30, so the second incident wins.
			var xDistances = c.Children.OfType<IncidentView>()
				.Select(i => new { View = i, Distance = Math.Abs(i.AbsoluteFrame.MidX - dragData.Location.X) })
				.ToList();

			if (xDistances.Any())
			{
				var closest = xDistances.Min(v => v.Distance);
				// Among equal distances, NearEqualTo and FirstOrDefault pick the first incident in
				// child order.
				targetIncident = xDistances.FirstOrDefault(v => closest.NearEqualTo(v.Distance))?.View;
			}
		}



		object? data = targetIncident?.Data;

		if (data != null)
		{
			targetPosition = DropPosition.Before;

			// Determine whether we're dropping on the left or right side of the middle of our hit incident
			if (targetIncident!.AbsoluteFrame.MidX < dragData.Location.X)
				targetPosition = DropPosition.After;
		}
		else
		{
			// Without an incident, the drop goes after the row's contents, with the row model
			// (possibly null) as the target.
			targetPosition = DropPosition.After;
			data = targetModel;
		}

		_incidentDragData.Location = dragData.Location;
		// Feedback is shown as hovered only when an incident was found; otherwise the hit box is
		// kept without hover state.
		_incidentDragData.State = targetIncident != null ? DragDropState.Hovered : DragDropState.None;
		_incidentDragData.HoveredView = targetIncident ?? view;

		return new TimelineDropData(targetPosition, false, data);
	}

	private DropData DroppingRow(TimelineDragEventData dragData)
	{
		var targetPosition = DropPosition.Before;
		DropData dropData = null!;
		RowViewModel? targetModel = null;

		var hitView = ContentChildren.OfType<TrackableBox>().FirstOrDefault(x => x.HitTest(dragData.Location, out _));


		RowDragData.Location = dragData.Location;
		RowDragData.State = hitView != null ? DragDropState.Hovered : DragDropState.None;


		if (hitView != null)
		{
			RowDragData.State = DragDropState.Hovered;
			RowDragData.HoveredView = hitView;

			// The hit box maps to its row through GetRowModelForView; the lower half of the row
			// means drop after it.
			targetModel = GetRowModelForView(hitView);

			// Determine whether we're dropping on the top or bottom side of the middle of our hit row
			if (hitView.AbsoluteFrame.MidY < dragData.Location.Y)
				targetPosition = DropPosition.After;

			dropData = new TimelineDropData(targetPosition, true, targetModel);
		}
		else
		{
			RowDragData.State = DragDropState.None;
			// With no hit, the box with the largest Bottom minus pointer Y, that is the lowest
			// box, is kept for feedback, and the drop goes after the last row.
			RowDragData.HoveredView = ContentChildren.OfType<TrackableBox>().OrderByDescending(v => v.AbsoluteFrame.Bottom - dragData.Location.Y).FirstOrDefault();

			dropData = new TimelineDropData(DropPosition.After, true, DataContext.Rows.LastOrDefault());
		}

		return dropData;
	}

	internal void SetIncidentDropFeedback(TimelineDragEventData dragData, IncidentView hitIncident, bool showOriginatorInfo = true)
	{
		if (dragData == null || hitIncident == null) // Do not update/new feedback when no incident is hit.
			return;

		// Row feedback is cleared so that only the incident feedback is drawn.
		RowDragData.Reset();

		_incidentDragData.OriginatorInfo = showOriginatorInfo ? dragData.DragDataFeedback : null;
		_incidentDragData.Location = dragData.Location;
		_incidentDragData.State = DragDropState.Hovered;
		_incidentDragData.HoveredView = hitIncident;
	}


	public void Drop(DragEventData dragData)
	{
		// Drop only clears the feedback and redraws here, the same as DragLeave.
		DropIndicatorsCleanup();
	}

	public void DragLeave()
	{
		DropIndicatorsCleanup();
	}

	private void DropIndicatorsCleanup()
	{
		_incidentDragData.Reset();
		RowDragData.Reset();

		Invalidate();
	}

	public override void MouseMove(MouseEventData eventData)
	{
		// Hover tracking pauses while dragging.
		if (eventData.IsDragging) return;


		// The type check is exact, so plain TrackableBox instances are skipped, but types derived
		// from it still take part. Reverse prefers a child over its container.
		var hit = ContentChildren.Where(c => c.GetType() != typeof(TrackableBox))
			.OfType<IHitTestable>().Reverse().FirstOrDefault(x => x.HitTest(eventData.Location, out _));


		if (hit != null)
		{
			if (hit is IMouseInteractive mI)
			{
				// Only a change of control sends MouseLeave to the previous one. A hit that is not
				// interactive leaves the previous control in place.
				if (!ReferenceEquals(MouseOverInteractive, mI))
				{
					MouseOverInteractive?.MouseLeave(eventData);
					MouseOverInteractive = mI;
				}

				mI.MouseMove(eventData);
			}
		}
		else if (MouseOverInteractive != null)
		{
			MouseOverInteractive.MouseLeave(eventData);
			MouseOverInteractive = null;
		}


		// Track if we're hovering over any rows
		var row = ContentChildren.OfType<TrackableBox>().FirstOrDefault(x => x.HitTest(eventData.Location, out _));

		if (row is not null)
		{
			var model = GetRowModelForView(row);

			if (model != null)
			{
                // Rows that are not hoverable clear the hover state instead.
                MouseOverRow = row.IsHoverable ? model : null;

                // The row tooltip is shown only when no inner control is under the pointer.
                if (hit == null)
                {
					var toolTipLines = model.MultilineDescription;

					// Show row hotkey if enabled
					if (DataContext.ShowHotkey && !string.IsNullOrEmpty(model.Hotkey))
						toolTipLines.Add($"Add Clip to Row Hotkey: {model.Hotkey}");

					// Assumes row double-click behaviour will be to play whole row
					toolTipLines.Add($"Double-click row header to play whole row");

                    NativeHost.SetToolTip(this, string.Join(Environment.NewLine, toolTipLines), 400);
                }
            }
		}
		else
		{
			// Leaving all rows clears the tooltip and the hover state.
			NativeHost.SetToolTip(this, null, 400);

			if (MouseOverRow != null)
			{
				MouseOverRow = null;
				Invalidate();
			}
		}
	}

	public override void MouseDown(MouseEventData eventData)
	{
		// We don't select a row when clicking a row header control
		if (HeaderHitTest(eventData).FirstOrDefault() is not null)
			return;

		var propagatedSelectionState = GetHitViewSelectionState(eventData);

		_selectionManager.MouseDown(propagatedSelectionState);
	}

	public override void MouseUp(MouseEventData eventData)
	{
		var headerHit = HeaderHitTest(eventData).FirstOrDefault();

		// Forward click to relevant row header control
		if (headerHit is not null)
		{
			headerHit.MouseUp(eventData);
			return;
		}


		// Scrubbing needs a left-button click within click range, on nothing selectable, with no
		// alternate right-click modifier, and it must be allowed by the view model.
		if (GetHitViewSelectionState(eventData)?.View is null && eventData.IsWithinClickRange)
		{
			var lmbClick = eventData.Button == MouseButton.Left;
			var altRightClick = eventData.ModifierKeys.IsAlternateRightClick(lmbClick);

			if (lmbClick && !altRightClick && DataContext.IsScrubbingInContentAllowed)
			{
				// subtract width of header that occludes timing of other rows
				ScrubToPosition(eventData);
			}
		}

		_selectionManager.MouseUp();
	}

	public override void MouseDoubleClick(MouseEventData eventData)
	{
		// Row header
		if (eventData.Location.X <= HeaderWidth)
		{
			var headerInteractiveHit = ContentChildren.Where(c => c.GetType() != typeof(TrackableBox))
				.OfType<IHitTestable>().Reverse().FirstOrDefault(x => x.HitTest(eventData.Location, out _)) as IMouseInteractive;

			// Control interactive
			if (headerInteractiveHit is not null)
			{
				headerInteractiveHit.MouseDoubleClick(eventData);
				return;
			}

			var undecoratedRowHit = ContentChildren.OfType<TrackableBox>().FirstOrDefault(x => x.HitTest(eventData.Location, out _));
			
			if (undecoratedRowHit is not null)
			{
				var rowViewModel = GetRowModelForView(undecoratedRowHit);
				
				if (rowViewModel is not null)
				{
					DataContext.ActivatedRow = rowViewModel;
					Invalidate();
				}
				return;
			}
		}


		// Outside the header, the topmost incident is activated; on empty content right of the
		// header the position scrubs instead.
		var hitIncident = ContentChildren.OfType<IncidentView>().OrderByDescending(x => x.ZIndex).FirstOrDefault(x => x.HitTest(eventData.Location, out _));

		if (hitIncident is not null)
		{
			DataContext.ActivatedIncident = hitIncident.Data;
			Invalidate();
		}
		else if (eventData.Location.X > HeaderWidth && DataContext.IsScrubbingInContentAllowed)
		{
			ScrubToPosition(eventData);
		}
	}

	public override void MouseLeave(MouseEventData eventData)
	{
		// Clears the row hover, the interactive control and the tooltip, so nothing stays
		// highlighted after the pointer leaves.
		MouseOverRow = null;

		MouseOverInteractive?.MouseLeave(eventData);
		MouseOverInteractive = null;

		NativeHost.SetToolTip(this, null, 400);
	}

	private void ScrubToPosition(MouseEventData eventData)
	{
		// Subtract the width of the left header to let the caret align with mouse pointer
		var newPosition = (eventData.Location.X + Math.Abs(DataContext.Scroll.HorizontalOffset) - HeaderWidth) / DataContext.Timing.Scale;

		DataContext.SetPositionAndNotify(newPosition, false, false);
		Invalidate();
	}

	private IEnumerable<IMouseInteractive> HeaderHitTest(MouseEventData eventData)
	{
		// Returns every hit interactive control in the header, topmost first, evaluated lazily;
		// outside the header it is empty.
		if (eventData.Location.X <= HeaderWidth)
		{
			return ContentChildren
				.Where(c => c.GetType() != typeof(TrackableBox)) // Skip control undecorated hits
				.OfType<IHitTestable>().Reverse().Where(x => x.HitTest(eventData.Location, out _)).OfType<IMouseInteractive>();
		}
		
		return Enumerable.Empty<IMouseInteractive>();
	}

	private void UpdateTicklineScopeToSelectedIncident(PositionInfo positionInfo)
	{
		// If full scope is on, no row can be selected and the incident can't change scope
		if (DataContext.IsTicklineFullScope || positionInfo.Incident == null)
			return;

		// Finds the incident's view, then its row through the view's parent. Convert.ToUInt16
		// throws when the index is above 65535.
		var incidentView = ContentChildren.OfType<IncidentView>().Where(c => c.Data == positionInfo.Incident).FirstOrDefault();
		var rowModel = GetRowModelForView(incidentView);

		if (rowModel != null)
			DataContext.TicklineScopeToRow = Convert.ToUInt16(rowModel.Index);
	}

	private RowViewModel? GetRowModelForView(View? view)
	{
		// Only the view itself or its direct parent can be the row; deeper nesting and a null view
		// both give null.
		var owner = view as RowView ?? view?.Parent as RowView;

		if (owner == null)
			return null;

		return owner.DataContext;
	}

	internal IEnumerable<IncidentView> GetFirstClipsRowIncidentViews()
	{
		// The first row whose items display name matches either name, ignoring case. Its incident
		// views are returned only if it is a BaseContainer.
		var r = (Children.OfType<RowView>().FirstOrDefault(row => 
			string.Equals(row.DataContext.ItemsDisplayName, "All Clips", StringComparison.OrdinalIgnoreCase) ||
			string.Equals(row.DataContext.ItemsDisplayName, "Clips", StringComparison.OrdinalIgnoreCase)) as BaseContainer)?.Children.OfType<IncidentView>();

		return r ?? Enumerable.Empty<IncidentView>();
	}

	internal float GetVisibleRowsBottom()
	{
		// The lowest bottom edge of the visible rows, capped at the band bottom; the band top when
		// no row is visible.
		var max = Children.OfType<RowView>().Where(row => row.IsVisible)
			.Select(row => row.AbsoluteFrame.Bottom)
			.DefaultIfEmpty(AbsoluteFrame.Top)
			.Max();

		return Math.Min(AbsoluteFrame.Bottom, max);
	}

	internal float GetVisibleRowsTop()
	{
		return AbsoluteFrame.Top;
	}

	internal float GetGroupHandleTop(float topOffset)
	{
		// The first visible row that overlaps the band vertically, ordered by its top edge.
		var firstVisibleRow = Children.OfType<RowView>()
			.Where(row => row.IsVisible && row.AbsoluteFrame.Bottom > AbsoluteFrame.Top && row.AbsoluteFrame.Top < AbsoluteFrame.Bottom)
			.OrderBy(row => row.AbsoluteFrame.Top).ToArray().FirstOrDefault();

		var top = firstVisibleRow is null ? AbsoluteFrame.Top : firstVisibleRow.AbsoluteFrame.Top;

		// Never above the band top minus the offset. Example: band top 50, row top 40 and offset
		// 16 give max(34, 24) = 34.
		return Math.Max(AbsoluteFrame.Top - topOffset, top - topOffset);
	}

	public object? GetDataItemHit(MouseEventData eventData)
	{
		return GetHitViewSelectionState(eventData)?.DataItem;
	}

	/// <summary>
	/// Checks in this order: topmost incident, clips-row group handle, then a clickable row in the
	/// header area. It never returns null; a miss gives a state with no view and no data item.
	/// </summary>
	internal SelectionState? GetHitViewSelectionState(MouseEventData eventData)
	{
		var incidentHit = ContentChildren.OfType<IncidentView>().OrderByDescending(x => x.ZIndex).FirstOrDefault(x => x.HitTest(eventData.Location, out _));

		if (incidentHit != null)
			return new SelectionState(incidentHit, incidentHit.Data, eventData);


		if (TryGetFirstClipsRowGroupHandleHit(eventData.Location, out var incidentView))
			return new SelectionState(incidentView, incidentView!.Data, eventData);


		if (eventData.Location.X <= HeaderWidth)
		{
			var row = ContentChildren.OfType<TrackableBox>().Where(c => c.IsClickable).FirstOrDefault(x => x.HitTest(eventData.Location, out _));

			var rowViewModel = GetRowModelForView(row);

			if (rowViewModel != null)
				return new SelectionState(row, rowViewModel, eventData);
		}

		// If we haven't hit an incident, select nothing
		return new SelectionState(null, null, eventData);
	}

	private bool TryGetFirstClipsRowGroupHandleHit(SKPoint location, out IncidentView? groupHandleHit)
	{
		groupHandleHit = null;

		// Only group incidents of the clips row are checked, topmost first.
		groupHandleHit = GetFirstClipsRowIncidentViews()
			.Where(v => v.Data.IsGroup)
			.OrderByDescending(v => v.ZIndex)
			.FirstOrDefault(incidentView => HitGroupHandle(incidentView, location));

		return groupHandleHit is not null;
	}

	private bool HitGroupHandle(IncidentView incidentView, SKPoint location)
	{
		var incidentRect = incidentView.AbsoluteFrame;

		// Empty frames cannot have a handle.
		if (incidentRect.IsEmpty)
			return false;


		var handleViewTop = GetGroupHandleTop(topOffset: 16f);

		// The handle strip is 9 wide from the incident's left edge and runs from 16 above the
		// first visible row down to the bottom of the visible rows.
		var handleRect = new SKRect(
			incidentRect.Left,
			handleViewTop,
			incidentRect.Left + 9f,
			GetVisibleRowsBottom()
		);


		if (handleRect.Contains(location))
			return true;

		// A horizontal tolerance of 7 on each side: for an incident at x 100, the strip 100 to 109
		// accepts points from 93 to 116.
		return SKRect.Inflate(handleRect, 7f, 0).Contains(location);
	}
}
