/*
 * Hosts a timeline of child bands on a grid and routes mouse, keyboard, drag and scroll input from
 * the native host to whichever child is hit. The constructor sets DataContext before it calls
 * DefineLayout and DefineViews. It then subscribes to the view model's loading flag, header
 * spacing and scroll offsets, and puts every subscription in Disposables. While IsLoading is true,
 * invalidation is suppressed and the mouse, scroll, key and drag-start handlers return early. A
 * pointer operation started on mouse down, while unfinished, gets mouse events first; for
 * everything but mouse up, it gets them instead of the hit child.
 */
using ReactiveUI;
using Pelberia.Client.Controls.Timeline.Styles;
using Pelberia.Client.Controls.Timeline.Views.Special;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Services;
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using SkiaSharp;

namespace Pelberia.Client.Controls.Timeline
{
    public abstract class BaseTimeline<TViewModel> : Grid, IMeasurable, IHScrollable, IVScrollable, IMouseInteractive, IDragInteractive, IKeyboardInteractive, IFocusAware, IOutOfBoundsMouseInteractive
        where TViewModel : BaseTimelineViewModel
    {
        #region Class Variables
        /// <summary>
        /// The child that last got MouseMove through hit testing, possibly null. It is sent
        /// MouseLeave when the hit child changes or the pointer leaves the timeline.
        /// </summary>
        private View _lastHoveredShape;
        /// <summary>
        /// The pointer operation started by MouseDown. It stays referenced after it finishes, but
        /// OperationIsActive ignores it once IsFinished is true.
        /// </summary>
        private IOperation _currentOperation;
        /// <summary>
        /// The child that last got DragOver. It gets DragLeave when the drag moves to another
        /// child, unless it is the drag source.
        /// </summary>
        private IDragInteractive _lastDraggedOverShape;
        /// <summary>
        /// The child that accepted CanInitiateDrag. It is kept until Drop or DragLeave, so passing
        /// over it again does not send it DragLeave.
        /// </summary>
        private IDragInteractive _dragSourceShape;

        /// <summary>
        /// LayoutChildren subtracts this from the viewport height and adds it to the laid-out
        /// content height.
        /// </summary>
        public abstract float HeaderHeight { get; }
        #endregion

        #region Abstract Methods
        /// <summary>
        /// Runs from the constructor, and again after loading ends or header spacing changes, so it
        /// must cope with being run repeatedly.
        /// </summary>
        protected abstract void DefineLayout();
        protected abstract void DefineViews();
        #endregion

        #region Life circle
        protected BaseTimeline(TViewModel dataContext, INativeHost host)
        {
            NativeHost = host ?? throw new ArgumentNullException(nameof(host));

            SelectionManager = new SelectionManager(dataContext, this).DisposeWith(Disposables);

            DataContext = dataContext ?? throw new ArgumentNullException(nameof(dataContext));
            // DataContext is assigned first because both abstract steps run inside the base
            // constructor, before any derived constructor body. They can reach the view model only
            // through this property.
            DefineLayout();
            DefineViews();

            // WhenAnyValue also emits the current value when subscribed, so this invalidates once
            // straight away.
            NativeHost
                .WhenAnyValue(@_ => @_.IsKeyboardFocusWithin)
                .Subscribe(_ => Invalidate())
                .DisposeWith(Disposables);

            // Relays out each time loading ends, and at once if loading is already false.
            // OnInvalidated drops all invalidations while loading.
            DataContext
                .WhenAnyValue(_ => _.IsLoading)
                .Where(isLoading => !isLoading)
                .Subscribe(_ =>
                {
                    DefineLayout();
                    InvalidateLayout();
                })
                .DisposeWith(Disposables);

            // The HeaderWidth recomputed from the new columns is written back to the view model.
            // Because this also runs on subscription, the view model's HeaderWidth is set during
            // construction.
            DataContext
                .WhenAnyValue(_ => _.HeaderExtraHorizontalSpace)
                .Subscribe(_ =>
                {
                    DefineLayout();
                    @DataContext.HeaderWidth = HeaderWidth;
                    InvalidateLayout();
                })
                .DisposeWith(Disposables);
            
            // Offset changes from any source, including MouseScroll below, are moved onto the UI
            // thread and applied to the scrollable children.
            @DataContext.Scroll
                .WhenAnyValue(@_ => @_.HorizontalOffset)
                .ObserveOnUI()
                .Subscribe(ScrollHorizontallyByOffset)
                .DisposeWith(Disposables);

            @DataContext.Scroll
                .WhenAnyValue(@_ => @_.VerticalOffset)
                .ObserveOnUI()
                .Subscribe(ScrollVerticallyByOffset)
                .DisposeWith(Disposables);
        }
        #endregion

        #region Properties

        protected INativeHost NativeHost { get; }
        protected SelectionManager SelectionManager { get; }

        public override bool IsAttached => true;

        public TViewModel DataContext { get; }

        /// <summary>
        /// Sums only the leading pixel-sized columns and stops at the first column of another unit.
        /// For example, columns of 120px, 40px, a non-pixel column and 30px give 160.
        /// </summary>
        public float HeaderWidth => ColumnDefinitions.TakeWhile(c => c.Unit == Grid.Unit.Pixel).Sum(cd => cd.Size);
        #endregion

        #region Override View methods

        protected override void RenderSelf(SKCanvas canvas, SKImageInfo info)
        {
            canvas.Clear(TimelineStyles.MainBackground);
            base.RenderSelf(canvas, info);
        }

        protected override void LayoutChildren(SKRect available)
        {
            // The viewport is the available area minus the header. For example, 1000x600 with
            // HeaderWidth 160 and HeaderHeight 40 gives 840x560.
            DataContext.Scroll.Size = SKRect.Create(available.Width - HeaderWidth, available.Height - HeaderHeight);
            // Children are laid out over the full content size plus the header, not over the
            // available size. For example, content of 3000x900 gives a 3160x940 rect at the same
            // origin.
            base.LayoutChildren(SKRect.Create(available.Location, new SKSize((float)@DataContext.Scroll.HorizontalContentWidth + HeaderWidth, (float)@DataContext.Scroll.VerticalContentHeight + HeaderHeight)));
        }

        protected override void OnInvalidated(RenderLayerType layerType)
        {
            // The IsLoading subscription relays out once loading ends, so nothing dropped here is
            // lost for good.
            if (DataContext.IsLoading)
            {
                return;
            }

            base.OnInvalidated(layerType);
        }
        #endregion

        /// <summary>
        /// The child band under the location, which routes the event on to its own children; later
        /// children are drawn on top, so they win.
        /// </summary>
        protected View GetHitView(SKPoint location, out ShapePartHit hit)
        {
            // Hidden children are skipped. When nothing matches, null is returned and hit stays
            // None.
            hit = ShapePartHit.None;
            foreach (var child in Children.Where(c => !c.Hidden).Reverse())
            {
                if (child is IHitTestable hitTestable && hitTestable.HitTest(location, out var partHit))
                {
                    hit = partHit;
                    return child;
                }
            }
            return null;
        }

        #region Override IMouseInteractive Implementation
        public override void MouseMove(MouseEventData eventData)
        {
            if (DataContext.IsLoading)
            {
                return;
            }

            // An active operation captures the pointer, so hover tracking is skipped while it
            // runs.
            if (OperationIsActive(out var op))
            {
                op.MouseMove(eventData);
                return;
            }

            ShapePartHit hit = default;
            var shape = GetHitView(eventData.Location, out hit);
            // On any change of hit child, including to or from null, the previous child gets
            // MouseLeave before the new one gets MouseMove.
            if (shape != _lastHoveredShape)
            {
                (_lastHoveredShape as IMouseInteractive)?.MouseLeave(eventData);
                _lastHoveredShape = shape;
            }

            (shape as IMouseInteractive)?.MouseMove(eventData);
        }

        private bool OperationIsActive(out IOperation operation)
        {
            operation = _currentOperation;
            // A finished operation is kept in the field but counts as inactive. The next MouseDown
            // that finds a provider disposes it if it can be disposed.
            return _currentOperation != null && !_currentOperation.IsFinished;
        }

        public override void MouseDoubleClick(MouseEventData eventData)
        {
            if (DataContext.IsLoading)
            {
                return;
            }

            if (OperationIsActive(out var op))
            {
                op.MouseDoubleClick(eventData);
                return;
            }

            // Double clicks over a MediaBufferBand are consumed here and reach no child.
            if (Children.OfType<MediaBufferBand>().Any(b => b.HitTest(eventData.Location, out _)))
            {
                return;
            }

            ShapePartHit hit = default;
            (GetHitView(eventData.Location, out hit) as IMouseInteractive)?.MouseDoubleClick(eventData);
        }

        public override void MouseUp(MouseEventData eventData)
        {
            if (DataContext.IsLoading)
            {
                return;
            }

            // Unlike the other handlers, mouse up goes to the active operation and then to the hit
            // child as well.
            if (OperationIsActive(out var op))
            {
                op.MouseUp(eventData);
            }

            ShapePartHit hit = default;
            (GetHitView(eventData.Location, out hit) as IMouseInteractive)?.MouseUp(eventData);
        }

        public override void MouseLeave(MouseEventData eventData)
        {
            (_lastHoveredShape as IMouseInteractive)?.MouseLeave(eventData);
        }

        public override void MouseScroll(int deltaX, int deltaY, MouseEventData eventData)
        {
            if (DataContext.IsLoading)
            {
                return;
            }

            if (OperationIsActive(out var op))
            {
                op.MouseScroll(deltaX, deltaY, eventData);
                return;
            }

            // Each axis scrolls only when it is needed. The deltas are added unscaled, so deltaY
            // 120 raises VerticalOffset by 120. The offset subscriptions then move the children.
            if (@DataContext.Scroll.NeedVertical)
            {
                @DataContext.Scroll.VerticalOffset += deltaY;
            }

            if (@DataContext.Scroll.NeedHorizontal)
            {
                @DataContext.Scroll.HorizontalOffset += deltaX;
            }
        }

        void IOutOfBoundsMouseInteractive.MouseDown(MouseEventData eventData)
        {
            // Forwarded to every such child, with no hit test and no loading check.
            foreach (var child in Children.OfType<IOutOfBoundsMouseInteractive>())
            {
                child.MouseDown(eventData);
            }
        }

        public override void MouseDown(MouseEventData eventData)
        {
            if (DataContext.IsLoading)
            {
                return;
            }

            if (OperationIsActive(out var op))
            {
                op.MouseDown(eventData);
                return;
            }

            // Providers are searched in child order, not in the reversed order GetHitView uses,
            // and the first whose CanOperate is true wins. ToList makes every child's HitTest run
            // before the provider filter.
            var _op = Children
                .OfType<IHitTestable>()
                .Where(c => c.HitTest(eventData.Location, out _))
                .ToList()
                .OfType<IOperationProvider>()
                .FirstOrDefault(op => op.CanOperate(eventData));
            // The hit child below still receives MouseDown, whether or not an operation was
            // started.
            if (_op is not null)
            {
                (_currentOperation as IDisposable)?.Dispose();
                _currentOperation = _op.GetOperation(eventData);
                _currentOperation?.MouseDown(eventData);
            }

            ShapePartHit hit = default;
            (GetHitView(eventData.Location, out hit) as IMouseInteractive)?.MouseDown(eventData);
        }

        /// <summary>
        /// Routes a MouseDown to the hit child only, skipping the loading check, any active
        /// operation and the provider lookup.
        /// </summary>
        public void TrySelect(MouseEventData eventData)
        {
            ShapePartHit hit = default;
            (GetHitView(eventData.Location, out hit) as IMouseInteractive)?.MouseDown(eventData);
        }

        public virtual bool KeyDown(HotKey keyPressed)
        {
            if (DataContext.IsLoading)
            {
                return false;
            }

            if (keyPressed.Key is Key.Enter or Key.Enter)
            {
                // select focused
                var row = @DataContext.SelectedRows.FirstOrDefault();
                // A selected row takes priority over a selected incident, and only the first of
                // either is activated. With neither selected, the key falls through to the
                // children.
                if (row != null)
                {
                    @DataContext.ActivatedRow = row;
                    return true;
                }

                var incident = @DataContext.SelectedIncidents.FirstOrDefault();
                if (incident != null)
                {
                    @DataContext.ActivatedIncident = incident;
                    return true;
                }
            }

            // Children are asked from the highest ZIndex down, and the first that handles the key
            // ends the search.
            foreach (var child in Children.OrderByDescending(c => c.ZIndex).OfType<IKeyboardInteractive>())
            {
                if (child.KeyDown(keyPressed))
                {
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region Scroll implementation
        public void ScrollHorizontallyByOffset(double offset)
        {
            var scrollables = Children.OfType<IHScrollable>().ToList();

            // With no scrollable children there is no redraw either.
            if (!scrollables.Any())
            {
                return;
            }

            scrollables.ForEach(sv => sv.ScrollHorizontallyByOffset(offset));

            Invalidate();
        }

        public void ScrollVerticallyByOffset(double offset)
        {
            var scrollables = Children.OfType<IVScrollable>().ToList();

            if (!scrollables.Any())
            {
                return;
            }

            scrollables.ForEach(sv => sv.ScrollVerticallyByOffset(offset));

            Invalidate();
        }
        #endregion

        #region Implementation of IDragInteractive
        public bool CanInitiateDrag(DragEventData args)
        {
            // No drag starts while loading or while a pointer operation is running.
            if (DataContext.IsLoading || OperationIsActive(out _))
            {
                return false;
            }

            ShapePartHit hit = default;
            View shape = GetHitView(args.Location, out hit);

            // The hit child is kept as the source only if it agrees to start the drag. Otherwise
            // the field is cleared.
            _dragSourceShape = shape as IDragInteractive;
            if (_dragSourceShape?.CanInitiateDrag(args) == true)
            {
                return true;
            }

            _dragSourceShape = null;
            return false;
        }

        public void DragEnter(DragEventData dragData)
        {
            ShapePartHit hit = default;
            (GetHitView(dragData.Location, out hit) as IDragInteractive)?.DragEnter(dragData);
        }

        public DropData DragOver(DragEventData dragData)
        {
            ShapePartHit hit = default;
            var shape = GetHitView(dragData.Location, out hit) as IDragInteractive;
            var dropData = shape?.DragOver(dragData);

            // When the target changes, including to no child, the previous target gets DragLeave,
            // except the source, which keeps its state until Drop or DragLeave.
            if (_lastDraggedOverShape != shape)
            {
                if (_lastDraggedOverShape != _dragSourceShape)
                    _lastDraggedOverShape?.DragLeave();
                _lastDraggedOverShape = shape;
            }

            Invalidate();

            return dropData;
        }

        public void Drop(DragEventData dragData)
        {
            ShapePartHit hit = default;
            var shape = GetHitView(dragData.Location, out hit) as IDragInteractive;
            shape?.Drop(dragData);

            // The source gets DragLeave only when the drop lands on a different child.
            if (_dragSourceShape != null && _dragSourceShape != shape)
            {
                _dragSourceShape.DragLeave();
            }

            _dragSourceShape = null;
            _lastDraggedOverShape = null;
        }

        public void DragLeave()
        {
            // Every draggable child gets DragLeave, not only the tracked ones, and both tracking
            // fields are reset.
            foreach (var child in Children.OfType<IDragInteractive>())
            {
                child.DragLeave();
            }

            _dragSourceShape = null;
            _lastDraggedOverShape = null;
            Invalidate();
        }

        public virtual object GetDataItemHit(MouseEventData clickData)
        {
            ShapePartHit hit = default;
            // Returns null when nothing is hit or the hit child has no context-menu support.
            return (GetHitView(clickData.Location, out hit) as IViewWithContextMenu)?.GetDataItemHit(clickData);
        }

        #endregion

        public void LostFocus()
        {
            foreach (var child in Children.OfType<IFocusAware>())
            {
                child.LostFocus();
            }
        }

        public bool WillHandleKey(HotKey hotkey) => Children.OfType<IKeyboardInteractive>().Any(v => v.WillHandleKey(hotkey));

        #region Compute Size
        public virtual SKSize DesiredSize
        {
            get
            {
                // Sums all sizes regardless of unit and adds one spacing between each pair. For
                // example, columns of 100, 200 and 50 with ColumnSpacing 4 give 350 + 8 = 358.
                float width = ColumnDefinitions.Sum(c => c.Size);
                float height = RowDefinitions.Sum(r => r.Size);

                float rowSpacing = RowSpacing * (RowDefinitions.Count() - 1);
                float colSpacing = ColumnSpacing * (ColumnDefinitions.Count() - 1);

                return new SKSize(width + colSpacing, height + rowSpacing);
            }

        }
        #endregion
    }
}
