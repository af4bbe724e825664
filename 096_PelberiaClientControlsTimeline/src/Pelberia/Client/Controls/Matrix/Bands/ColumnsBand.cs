/*
 * A grid band shows the matrix column headers and turns mouse input over them into hover, click,
 * activation and resize actions. The constructor numbers the columns, builds the row and column
 * definitions, then adds the views: one style box per column, a ReclinedMatrixColumnsView spanning
 * all columns, and a vertical GridSplitterView. Changes to the header sizes redefine only the
 * rows, and any change to the columns collection clears and rebuilds all the views. Mouse events
 * go to the child view under the pointer, falling back to the reclined columns view inside the
 * header height.
 */
using Pelberia.Client.Controls.Matrix.Views;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Client.Controls.Timeline.Operations;
using Pelberia.Client.Controls.Timeline.Styles;
using Pelberia.Client.Controls.Timeline.ViewModels;
using Pelberia.Client.Controls.Timeline.Views;
using Pelberia.Client.Skia.Extensions;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Layout.Brushes;
using Pelberia.Client.Skia.Layout.Interfaces;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Services;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reactive.Disposables;
using System.Linq;
using System.Reactive.Linq;
using ReactiveUI;
using SkiaSharp;

using static Pelberia.Client.Controls.Timeline.Style.Sizing.Composition;
using static Pelberia.Client.Controls.Timeline.Styles.Style;

namespace Pelberia.Client.Controls.Matrix.Bands;

internal partial class ColumnsBand : Grid, IHScrollable, IHitTestable, IMouseInteractive, IDragInteractive, IOperationProvider
{
    private readonly MatrixViewModel _dataContext;
    private readonly INativeHost _host;
    private readonly SelectionManager _selectionManager;

    /// <summary>
    /// The child that last received MouseMove, kept so that it gets MouseLeave once the pointer
    /// moves to another child or off the band.
    /// </summary>
    private IMouseInteractive MouseOverInteractive { get; set; }

    public override bool HasZIndexHigherThanChildren => true;

    public ColumnsBand(MatrixViewModel dataContext, INativeHost host, SelectionManager selectionManager)
    {
        _dataContext = dataContext ?? throw new ArgumentNullException(nameof(dataContext));
        _host = host ?? throw new ArgumentNullException(nameof(host));
        _selectionManager = selectionManager;

        // Indices start at 0 and follow the collection order; RebuildColumnPositions reads them
        // back as grid column numbers.
        uint cIndex = 0;
        _dataContext.Columns.ForEach(c => c.Index = cIndex++);

        // Either header size changing rebuilds only the row definitions, under the same lock the
        // views are added under; column widths are left as they are.
        _dataContext.WhenAnyValue(_ => _.HeaderHeight, _ => _.HeaderExtraVerticalSpace)
            .Subscribe(a =>
            {
                lock (SyncLayoutChildren)
                {
                    DefineLayout(rebuildColumns: false);
                    InvalidateLayout();
                }
            })
            .DisposeWith(Disposables);

        _dataContext.WhenAnyValue(_ => _.HeaderExtraVerticalSpace)
            .Subscribe( a =>
            {
                UpdateMatrixDuration();
            })
            .DisposeWith(Disposables);

        DefineLayout(rebuildColumns: true);

        // The handler gets the collected change notifications as a list but ignores their contents
        // and rebuilds everything.
        _dataContext.Columns.AggregateBuffer()
            .Subscribe(OnColumnsCollectionChanged)
            .DisposeWith(Disposables);

        DefineViews(selectionManager);
        UpdateMatrixDuration();
    }

    /// <summary>
    /// The column views stand at column positions, so any change of the columns rebuilds the
    /// column definitions and their views.
    /// </summary>
    private void OnColumnsCollectionChanged(IList<NotifyCollectionChangedEventArgs> changes)
    {
        DefineLayout(rebuildColumns: true);
        // Clearing is done under the same lock that DefineViews takes when it adds views, with
        // rendering suspended.
        using (SuspendRendering())
        {
            lock (SyncLayoutChildren)
            {
                ClearViews();
            }
        }

        DefineViews(_selectionManager);
        UpdateMatrixDuration();
        InvalidateLayout();
    }

    /// <summary>
    /// The first row takes whatever is left of HeaderHeight after the splitter row and the spacing,
    /// so the rows add up to HeaderHeight; with HeaderHeight 60, SplitterColumnWidth 6 and
    /// RowSpacing 2 the rows are 52 and 6 with 2 between.
    /// </summary>
    private void DefineLayout(bool rebuildColumns)
    {
        Borders = BorderSides.None;
        LinesBrush = new ColorBrush(TimelineStyles.GridLinesColor);
        RowSpacing = Sizing.Content.RowSpacing;
        RowDefinitions =
        [
            Definition.Points((float)_dataContext.HeaderHeight - SplitterColumnWidth - RowSpacing),
            Definition.Points(SplitterColumnWidth)
        ];

        if (rebuildColumns)
        {
            // An empty collection gets a single star column so the grid still has one column;
            // otherwise each column is its view model's Width in points.
            ColumnDefinitions = _dataContext.Columns.Count <= 0 ? [Definition.Stars(1)] : _dataContext.Columns.Select(x => Definition.Points(x.Width));
        }
    }

    private void DefineViews(SelectionManager selectionManager)
    {
        using (SuspendRendering())
        {
            lock (SyncLayoutChildren)
            {
                Enumerable.Range(0, _dataContext.Columns.Count)
                    .ForEach(c => AddView(CreateColumnStyleView(_dataContext.Columns.ElementAt(c)), c, 1, 1, 1));

                // The reclined view and the splitter span every column; they are added after the
                // style boxes, so they come later in Children.
                AddView(new ReclinedMatrixColumnsView(_host, _dataContext, selectionManager), 0, 0, _dataContext.Columns.Count);
                AddView(new GridSplitterView(_host, GridSplitterView.ResizeMode.Vertical), 0, 1, _dataContext.Columns.Count);
            }
        }
    }

    private View CreateColumnStyleView(MatrixColumnViewModel columnVm)
    {
        var styleBox = new ColumnStyleBox(columnVm)
        {
            Fill = new BrushProxy(() => GetFillForColumn(columnVm)),
            ZIndex = 1
        };

        // A box created after scrolling starts at the current offset instead of at zero, one unit
        // left as ScrollHorizontallyByOffset places the style boxes.
        styleBox.ScrollHorizontallyByOffset(_dataContext.Scroll.HorizontalOffset - 1);
        return styleBox;
    }

    /// <summary>
    /// Style boxes get one unit less than the offset, so an offset of 100 puts them at 99 while
    /// other scrollables get 100; scrollables inside nested grids get the plain offset too.
    /// </summary>
    public void ScrollHorizontallyByOffset(double offset)
    {
        foreach (var c in Children.OfType<IHScrollable>())
        {
            if (c is ColumnStyleBox)
            {
                c.ScrollHorizontallyByOffset(offset - 1);
                continue;
            }

            c.ScrollHorizontallyByOffset(offset);
        }

        foreach (var c in Children.OfType<Grid>().SelectMany(g => g.Children).OfType<IHScrollable>())
        {
            c.ScrollHorizontallyByOffset(offset);
        }
    }

    public bool HitTest(SKPoint location, out ShapePartHit hitPoint)
    {
        // The hit area starts at the band's origin, spans its width and is HeaderHeight plus 3
        // tall whatever the band's own height; HeaderHeight 60 gives 63.
        var rect = SKRect.Create(AbsoluteFrame.Location, new SKSize(AbsoluteFrame.Width, (float)_dataContext.HeaderHeight + 3));
        if (rect.Contains(location))
        {
            hitPoint = ShapePartHit.Inside;
            return true;
        }

        hitPoint = ShapePartHit.None;
        return false;
    }

    public override void MouseMove(MouseEventData eventData)
    {
        if (eventData.IsDragging)
        {
            return;
        }

        // Reverse picks the last hit child in Children order, while MouseDown and MouseUp pick the
        // first.
        var childView = Children.OfType<IMouseInteractive>()
                .OfType<IHitTestable>()
                .Reverse()
                .FirstOrDefault(x => x.HitTest(eventData.Location, out _));

        // Only when no mouse-interactive child is hit does the pointer fall back to the reclined
        // columns view inside the header height.
        childView ??= GetColumnsView(eventData);
        if (childView is IMouseInteractive mouseInteractive)
        {
            // The previous target gets MouseLeave before the new one gets its first MouseMove.
            if (MouseOverInteractive != mouseInteractive)
            {
                MouseOverInteractive?.MouseLeave(eventData);
                MouseOverInteractive = mouseInteractive;
            }

            mouseInteractive.MouseMove(eventData);
        }
        else if (childView is null)
        {
            // A hit on a view that is not mouse-interactive keeps the current target; only no hit
            // at all clears it.
            if (MouseOverInteractive != null)
            {
                MouseOverInteractive.MouseLeave(eventData);
                MouseOverInteractive = null;
            }
        }
    }

    public override void MouseDown(MouseEventData eventData)
    {
        var childView = Children.OfType<IMouseInteractive>()
                .OfType<IHitTestable>()
                .FirstOrDefault(x => x.HitTest(eventData.Location, out _));

        childView ??= GetColumnsView(eventData);
        if (childView is IMouseInteractive mouseInteractive)
        {
            mouseInteractive.MouseDown(eventData);
        }
    }

    public override void MouseDoubleClick(MouseEventData eventData)
    {
        // Unlike the other mouse handlers there is no fallback to the reclined columns view here.
        var childView = Children.OfType<IMouseInteractive>().OfType<IHitTestable>()
            .FirstOrDefault(x => x.HitTest(eventData.Location, out _));
        if (childView is IMouseInteractive mouseInteractive)
        {
            mouseInteractive.MouseDoubleClick(eventData);
        }

        // The Y coordinate is compared with HeaderHeight directly; a style box hit there makes its
        // column the activated column.
        if (eventData.Location.Y <= _dataContext.HeaderHeight)
        {
            var columnView = Children.OfType<ColumnStyleBox>().FirstOrDefault(x => x.HitTest(eventData.Location, out _));
            if (columnView is not null)
            {
                _dataContext.ActivatedColumn = columnView.Column;
                Invalidate();
                return;
            }
        }
    }

    public override void MouseUp(MouseEventData eventData)
    {
        var childView = Children.OfType<IMouseInteractive>()
                .OfType<IHitTestable>()
                .FirstOrDefault(x => x.HitTest(eventData.Location, out _));

        childView ??= GetColumnsView(eventData);
        if (childView is IMouseInteractive mouseInteractive)
        {
            mouseInteractive.MouseUp(eventData);
        }
    }

    public override void MouseLeave(MouseEventData eventData)
    {
        MouseOverInteractive?.MouseLeave(eventData);
        MouseOverInteractive = null;

        Invalidate();
    }

    /// <summary>
    /// Returns the reclined columns view when Y is within HeaderHeight, otherwise null.
    /// </summary>
    private IHitTestable GetColumnsView(MouseEventData eventData)
    {
        if (eventData.Location.Y <= _dataContext.HeaderHeight)
        {
            _ = Children.OfType<ColumnStyleBox>().FirstOrDefault(x => x.HitTest(eventData.Location, out _));
            return Children.OfType<ReclinedMatrixColumnsView>().FirstOrDefault();
        }

        return null;
    }

    public IOperation GetOperation(MouseEventData eventData)
    {
        IOperation operation = null;

        if (Children.OfType<GridSplitterView>().Any(x => x.HitTest(eventData.Location, out _)))
        {
            var minHeight = MatrixHeaderMinHeight;
            var grid = this.GetParentGrid<Matrix>();
            // The splitter start is half the parent matrix grid's height minus the minimum,
            // floored at the minimum: MidY 300 with minimum 40 gives 260, MidY 50 gives 40.
            // Convert.ToUInt16 rounds and throws OverflowException above 65535.
            var startGridSplitterPosition = Math.Max(minHeight, grid.AbsoluteFrame.MidY - minHeight);
            operation = new GridRowResizeOperation(eventData.Location, Convert.ToUInt16(startGridSplitterPosition), _dataContext, _host);
        }

        // Click is sent when the band implements IClickable, whether or not a splitter was hit.
        if (this is IClickable clickableView)
        {
            clickableView.Click(eventData);
        }

        return operation;
    }

    /// <summary>
    /// Uses the same splitter hit test as GetOperation, so an operation is offered exactly where
    /// one is built.
    /// </summary>
    public bool CanOperate(MouseEventData eventData)
    {
        return Children.OfType<GridSplitterView>().FirstOrDefault(x => x.HitTest(eventData.Location, out _)) is not null;
    }

    /// <summary>
    /// Called through the BrushProxy of each style box; every column gets the same active row
    /// paint.
    /// </summary>
    protected IBrush GetFillForColumn(MatrixColumnViewModel columnVm)
    {
        return TimelineStyles.ActiveRowPaint;
    }

    /// <summary>
    /// Moves each style box to its column's Index and returns the largest column plus span, which
    /// is 3 for boxes at indices 0, 1 and 2 with span 1.
    /// </summary>
    private int RebuildColumnPositions()
    {
        var maxCount = 0;
        foreach (var position in Positions.Where(p => p.View is ColumnStyleBox))
        {
            position.Column = (int)((ColumnStyleBox)position.View).Column.Index;
            if (position.Column + position.ColumnSpan > maxCount)
            {
                maxCount = position.Column + position.ColumnSpan;
            }
        }
        return maxCount;
    }

    private void UpdateMatrixDuration()
    {
        // The duration is 1 plus HeaderColumnLength plus CountColumnWidth plus the summed widths:
        // widths 20 and 30, CountColumnWidth 10 and HeaderColumnLength 5 give 66.
        var columnMaxCount = _dataContext.Columns.Select(x => x.Width).Sum();
        var columnMinCount = CountColumnWidth;
        _dataContext.Timing.Duration = 1f + _dataContext.HeaderColumnLength + columnMinCount + columnMaxCount;
    }

    #region [  Drag & Drop Management  ]

    public bool CanInitiateDrag(DragEventData args)
    {
        // The splitter is left out so that dragging it goes through GetOperation; a drag starts
        // when any other hit child that is drag-interactive agrees.
        return Children.Where(v => v is not GridSplitterView)
            .OfType<IHitTestable>()
            .Where(v => v.HitTest(args.Location, out _))
            .OfType<IDragInteractive>()
            .Any(v => v.CanInitiateDrag(args));
    }

    public void DragEnter(DragEventData args)
    {
    }

    /// <summary>
    /// The band takes no drops itself: DragOver offers no drop data and the other drag callbacks do
    /// nothing.
    /// </summary>
    public DropData DragOver(DragEventData mouseData)
    {
        return null;
    }

    public void Drop(DragEventData mouseData)
    {
    }

    public void DragLeave()
    {
    }

    #endregion

    /// <summary>
    /// A scrollable box bound to one column, hit by its absolute frame; double click and
    /// RebuildColumnPositions map it back to its column through Column.
    /// </summary>
    private class ColumnStyleBox(MatrixColumnViewModel column) : ScrollableBox, IHitTestable
    {
        public MatrixColumnViewModel Column { get; } = column;

        public bool HitTest(SKPoint location, out ShapePartHit partHit)
        {
            if (AbsoluteFrame.Contains(location))
            {
                partHit = ShapePartHit.Inside;
                return true;
            }

            partHit = ShapePartHit.None;
            return false;
        }
    }
}
