/*
 * Keeps one name view and two pin views (start and end) for each segment in the timeline's
 * SegmentsLine, adding and removing them as batches of collection changes arrive. A binding list
 * ties every view to its segment view model, so views can be found and disposed by segment. Mouse
 * handling tracks a hovered pin and an optional TimeBand overlay, which takes precedence over the
 * pins, and shows the segment name as a tooltip when the name is truncated. Clicking selects a
 * pin, arrow keys move the selected pin by one second, dragging a pin runs a
 * MoveSegmentPinOperation, and double-clicking a pin moves the playback position to the segment's
 * start or end.
 */
using System.Reactive.Disposables;
using System.Collections.Specialized;
using ReactiveUI;
using Pelberia.Client.Controls.Timeline.Operations;
using Pelberia.Client.Controls.Timeline.Views;
using Pelberia.Client.Skia;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Skia.Extensions;
using SkiaSharp;

namespace Pelberia.Client.Controls.Timeline.Bands
{
    public class SegmentsBand : PlaybackAwareBand, IHScrollable, IOperationProvider, IViewWithContextMenu, IKeyboardInteractive, IFocusAware, IOutOfBoundsMouseInteractive
    {
        /// <summary>
        /// Pixel width of the whole timeline at the current scale; layout is skipped while this is
        /// zero or negative.
        /// </summary>
        private double AvailablePixels => _dataContext.Timing.ScaledDuration;

        /// <summary>
        /// Three entries per segment (name view, start pin, end pin), all keyed by the same view
        /// model instance; removal and name lookup search this list by reference.
        /// </summary>
        private readonly List<ViewBind<BaseTimebarItemViewModel>> _allViewsBindings = [];

        /// <summary>
        /// Null until the first horizontal scroll; after that, newly added views are given this
        /// offset so they line up with views that were already scrolled.
        /// </summary>
        private double? _scrollOffset;
        /// <summary>
        /// Pin that last got MouseMove, kept so it can be sent MouseLeave once the cursor moves
        /// elsewhere.
        /// </summary>
        private SegmentPinView? _hoveredPin;
        internal TimeBand? _hoveredTimeBand;

        private readonly TimelineViewModel _dataContext;
        private readonly INativeHost _host;

        protected override bool UseZIndex => true;
        /// <summary>
        /// Optional overlay that is hit-tested before the pins; while the cursor is inside it, no
        /// pin is hovered, hit or dragged.
        /// </summary>
        public TimeBand? TimeBand { get; set; }

        public SegmentsBand(TimelineViewModel dataContext, INativeHost host) : base(dataContext)
        {
            _dataContext = dataContext ?? throw new ArgumentNullException(nameof(dataContext));
            _host = host;

            // The subscription is added to Disposables; each batch of change notifications is
            // handled as a whole by OnSegmentsLineChanged.
            _dataContext.SegmentsLine
                .AggregateBuffer()
                .Subscribe(OnSegmentsLineChanged)
                .DisposeWith(Disposables);

            DefineViews();

            ZIndex = 2;
        }

        /// <summary>
        /// Applies each change in the batch in order, then requests layout once. Add and Remove
        /// only act on SegmentViewModel items. Reset drops every bound view, and rebuilds only when
        /// the args carry ResetItems, so a plain Reset leaves the band empty. Replace and Move
        /// actions are ignored.
        /// </summary>
        private void OnSegmentsLineChanged(IList<NotifyCollectionChangedEventArgs> args)
        {
            foreach (var a in args)
            {
                switch (a.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        a.NewItems?.OfType<SegmentViewModel>().ForEach(AddSegmentViewsForViewModel);
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        a.OldItems?.OfType<SegmentViewModel>().ForEach(RemoveSegmentViewsForViewModel);
                        break;
                    case NotifyCollectionChangedAction.Reset:
                        // A copy is iterated because removal edits _allViewsBindings. Each segment
                        // is listed three times, so the second and third calls for it find nothing
                        // left to remove.
                        _allViewsBindings.ToList().ForEach(i => RemoveSegmentViewsForViewModel(i.ViewModel));
                        if (a is NotifyCollectionChangedEventArgsWithReset resetArgs)
                        {
                            resetArgs.ResetItems.OfType<SegmentViewModel>().ForEach(AddSegmentViewsForViewModel);
                        }
                        break;
                }
            }

            this.InvalidateLayout();
        }

        /// <summary>
        /// Rendering stays suspended until the method returns, so the clear and the rebuild are not
        /// drawn halfway.
        /// </summary>
        protected void DefineViews()
        {
            using var _ = SuspendRendering();
            ClearViews();
            _dataContext.SegmentsLine.ToListSynced().ForEach(AddSegmentViewsForViewModel);
        }

        /// <summary>
        /// Start pins are created with true and end pins with false, matching IsStart as used by
        /// the double-click handler.
        /// </summary>
        private void AddSegmentViewsForViewModel(SegmentViewModel viewModel)
        {
            var nameView = new SegmentNameView(viewModel, _dataContext);

            var startView = new SegmentPinView(_dataContext, viewModel, true);
            var endView = new SegmentPinView(_dataContext, viewModel, false);

            _allViewsBindings.Add(new ViewBind<BaseTimebarItemViewModel>(viewModel, nameView));
            _allViewsBindings.Add(new ViewBind<BaseTimebarItemViewModel>(viewModel, startView));
            _allViewsBindings.Add(new ViewBind<BaseTimebarItemViewModel>(viewModel, endView));

            AddView(startView);
            AddView(nameView);
            AddView(endView);

            if (_scrollOffset != null)
            {
                nameView.ScrollHorizontallyByOffset(_scrollOffset.Value);
                startView.ScrollHorizontallyByOffset(_scrollOffset.Value);
                endView.ScrollHorizontallyByOffset(_scrollOffset.Value);
            }
        }

        /// <summary>
        /// Works on a copy of the matching bindings because the loop edits the list. RemoveView is
        /// only called when the view is still a child, but the view and its binding are disposed in
        /// either case.
        /// </summary>
        private void RemoveSegmentViewsForViewModel(BaseTimebarItemViewModel viewModel)
        {
            var viewBinds = _allViewsBindings.Where(v => v.ViewModel == viewModel).ToList();
            foreach (var vb in viewBinds)
            {
                if (Children.Contains(vb.AssociatedView))
                {
                    RemoveView(vb.AssociatedView);
                }

                vb.AssociatedView.Dispose();
                vb.Dispose();
                _allViewsBindings.Remove(vb);
            }
        }

        /// <summary>
        /// Every child is given the same full-height rectangle; each child places itself inside it.
        /// </summary>
        protected override void LayoutChildren(SKRect available)
        {
            if (!Children.Any() || AvailablePixels <= 0)
                return;

            foreach (var child in Children)
            {
                child.Layout(new SKRect(available.Left, 0, available.Width, available.Height));
            }
        }

        /// <summary>
        /// The offset is stored before it is forwarded, so views added later start at the same
        /// scroll position.
        /// </summary>
        public void ScrollHorizontallyByOffset(double offset)
        {
            _scrollOffset = offset;

            foreach (var child in Children.OfType<IHScrollable>())
            {
                child.ScrollHorizontallyByOffset(offset);
            }
        }

        /// <summary>
        /// On a managed dispose, every view still listed in the bindings is disposed after the base
        /// cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (!disposing)
                return;

            _allViewsBindings.Select(vb => vb.AssociatedView).ForEach(a => a.Dispose());
        }

        /// <summary>
        /// The tooltip is cleared on every move and is set again below only when a truncated name
        /// applies. A hit inside the TimeBand ends pin hover and sends the move to the TimeBand
        /// instead.
        /// </summary>
        public override void MouseMove(MouseEventData eventData)
        {
            _host.SetToolTip(this, null);

            if (TimeBand?.HitTest(eventData.Location,
                    out var hit) == true && hit == ShapePartHit.Inside)
            {
                _hoveredPin?.MouseLeave(eventData);
                _hoveredPin = null;
                TimeBand.MouseMove(eventData);
                _hoveredTimeBand = TimeBand;
                return;
            }

            _hoveredTimeBand?.MouseLeave(eventData);
            _hoveredTimeBand = null;

            var hoveredPinNow = GetHitPin(eventData);

            if (hoveredPinNow != null)
            {
                // The newly hovered pin gets MouseMove before the previous pin gets MouseLeave.
                hoveredPinNow.MouseMove(eventData);
                if (_hoveredPin != null && _hoveredPin != hoveredPinNow)
                {
                    _hoveredPin.MouseLeave(eventData);
                }

                _hoveredPin = hoveredPinNow;
            }
            else if (_hoveredPin != null)
            {
                _hoveredPin.MouseLeave(eventData);
                _hoveredPin = null;
            }

            // A hovered pin shows its own segment's name, even when the cursor is not over that
            // segment's name view.
            if (hoveredPinNow != null)
            {
                var nameViewForPin = FindSegmentNameViewByViewModel(hoveredPinNow.Segment);
                HandleNameTooltipFromSegmentName(eventData, nameViewForPin);
            }
            else
            {
                var nameViewUnderCursor = GetHitSegmentNameView(eventData);
                if (nameViewUnderCursor != null)
                {
                    HandleNameTooltipFromSegmentName(eventData, nameViewUnderCursor);
                }
            }
        }

        private void HandleNameTooltipFromSegmentName(MouseEventData eventData, SegmentNameView? hitNameView)
        {
            // Returns for a null view as well, since a null compared with true is not equal to it.
            if (hitNameView?.IsNameTruncated != true)
                return;

            _host.SetToolTip(this, hitNameView.Segment.Name);
        }

        private SegmentNameView? FindSegmentNameViewByViewModel(SegmentViewModel viewModel)
        {
            return _allViewsBindings
                .Where(v => v.ViewModel == viewModel).Select(o => o.AssociatedView)
                .OfType<SegmentNameView>().FirstOrDefault();
        }

        /// <summary>
        /// A click outside the band clears the pin selection and repaints.
        /// </summary>
        void IOutOfBoundsMouseInteractive.MouseDown(MouseEventData eventData)
        {
            Unselect();
            Invalidate();
        }

        /// <summary>
        /// All pins are deselected first. A plain click selects the pin under the cursor. A click
        /// with exactly Ctrl or Cmd toggles it instead: a Ctrl-click on the selected pin A leaves A
        /// unselected, so _selectedPin becomes null. The base handler runs when nothing ends up
        /// selected, or when the same pin stays selected; selecting a new pin consumes the click.
        /// </summary>
        public override void MouseDown(MouseEventData eventData)
        {
            this.Children.OfType<SegmentPinView>().ForEach(p => p.IsSelected = false);
            var hitPin = this.Children.OfType<SegmentPinView>()
                .FirstOrDefault(p => p.HitTest(eventData.Location, out _));

            if (hitPin != null)
                hitPin.IsSelected = eventData.ModifierKeys is not (ModifierKeys.Ctrl or ModifierKeys.Cmd) ||
                                    hitPin != _selectedPin;

            var oldSelectedPin = _selectedPin;
            _selectedPin = hitPin?.IsSelected == true ? hitPin : null;
            if (_selectedPin == null || oldSelectedPin == _selectedPin)
            {
                base.MouseDown(eventData);
            }
        }

        public override void MouseLeave(MouseEventData eventData)
        {
            // A pin that is being dragged keeps its hover state, so the drag is not cut off when
            // the cursor leaves the band.
            if (_hoveredPin is { IsDragging: false })
            {
                _hoveredPin.MouseLeave(eventData);
                _hoveredPin = null;
            }

            if (_hoveredTimeBand != null)
            {
                _hoveredTimeBand.MouseLeave(eventData);
                _hoveredTimeBand = null;
            }

            TimeBand?.MouseLeave(eventData);
            _host.SetToolTip(this, null);
        }

        /// <summary>
        /// Returns null when no pin is hit, which includes the cursor being inside the TimeBand.
        /// Otherwise the move starts at the cursor's X with the current modifiers.
        /// </summary>
        public IOperation? GetOperation(MouseEventData eventData)
        {
            var pin = GetHitPin(eventData);
            if (pin == null) return null;

            return new MoveSegmentPinOperation(pin, eventData.ModifierKeys, _dataContext, this, eventData.Location.X);
        }

        /// <summary>
        /// Uses the same pin hit test as GetOperation, so the two always agree.
        /// </summary>
        public bool CanOperate(MouseEventData eventData)
        {
            return GetHitPin(eventData) != null;
        }

        private SegmentPinView? GetHitPin(MouseEventData eventData)
        {
            if (TimeBand?.HitTest(eventData.Location, out var hit) == true && hit == ShapePartHit.Inside)
            {
                return null;
            }

            ShapePartHit hitPoint;
            return this.HitTestChildFirstOrDefault<SegmentPinView>(eventData.Location, out hitPoint);
        }

        private SegmentNameView? GetHitSegmentNameView(MouseEventData eventData)
        {
            ShapePartHit hitPoint;
            return this.HitTestChildFirstOrDefault<SegmentNameView>(eventData.Location, out hitPoint);
        }

        /// <summary>
        /// A point outside the band's own frame still counts as a hit when a child reports one.
        /// </summary>
        public override bool HitTest(SKPoint location, out ShapePartHit hitPoint)
        {
            if (AbsoluteFrame.Contains(location))
            {
                hitPoint = ShapePartHit.Inside;
                return true;
            }

            if (this.HitTestChildFirstOrDefault<IHitTestable>(location, out hitPoint) != null)
                return true;

            hitPoint = ShapePartHit.None;
            return false;
        }

        /// <summary>
        /// A name view under the cursor wins over a pin. Unlike GetHitPin, the TimeBand is not
        /// consulted here.
        /// </summary>
        public object? GetDataItemHit(MouseEventData eventData)
        {
            ShapePartHit hit;
            SegmentViewModel? segment = this.HitTestChildFirstOrDefault<SegmentNameView>(eventData.Location, out hit)
                ?.Segment;
            if (segment == null)
            {
                var pin = this.HitTestChildFirstOrDefault<SegmentPinView>(eventData.Location, out hit);
                if (pin == null) return null;

                segment = pin.Segment;
            }

            return segment;
        }

        /// <summary>
        /// Set by MouseDown; cleared by Unselect, by focus loss, by a click outside the band and by
        /// a double-click on a pin.
        /// </summary>
        private SegmentPinView? _selectedPin;

        public bool KeyDown(HotKey key)
        {
            if (_selectedPin == null)
                return false;

            if (GetIsMoveLeftRightShortcut(key))
            {
                // Builds the X a mouse grab on the pin would give: with Left 100, a scaled
                // position of 250 and offset 40, x is 390. The offset counts as 0 before any
                // scroll.
                var x = AbsoluteFrame.Left + _selectedPin.GetScaledPosition() + (_scrollOffset ?? 0);
                var moveOp = new MoveSegmentPinOperation(_selectedPin, key.Modifiers, _dataContext, this, x);
                moveOp.MoveBySeconds(key.Key == Key.LeftArrow ? -1 : 1);
                return true;
            }

            return false;
        }

        public void LostFocus()
        {
            Unselect();
        }

        private void Unselect()
        {
            if (_selectedPin != null)
            {
                _selectedPin.IsSelected = false;
                _selectedPin = null;
            }
        }

        /// <summary>
        /// Left or right arrow with no modifier, or with exactly Ctrl or Cmd; Shift plus an arrow
        /// is not matched.
        /// </summary>
        private bool GetIsMoveLeftRightShortcut(HotKey key)
        {
            return key.Key is Key.LeftArrow or Key.RightArrow &&
                   (key.Modifiers == ModifierKeys.Ctrl || key.Modifiers == ModifierKeys.Cmd ||
                    key.Modifiers == ModifierKeys.None);
        }

        /// <summary>
        /// Same test as the handled path of KeyDown, so a caller can ask before sending the key.
        /// </summary>
        public bool WillHandleKey(HotKey hotkey)
        {
            return _selectedPin != null && GetIsMoveLeftRightShortcut(hotkey);
        }

        /// <summary>
        /// The base handler runs first. The pin is then deselected, and the playback position jumps
        /// to the segment's Position for a start pin or its EndPosition for an end pin.
        /// </summary>
        public override void MouseDoubleClick(MouseEventData eventData)
        {
            base.MouseDoubleClick(eventData);

            var pin = this.Children.OfType<SegmentPinView>()
                .FirstOrDefault(p => p.HitTest(eventData.Location, out _));
            if (pin != null)
            {
                pin.IsSelected = false;
                _selectedPin = null;
                var moveToPos = pin.IsStart ? pin.Segment.Position : pin.Segment.EndPosition;
                _dataContext.SetPositionAndNotify(moveToPos, true);
            }
        }
    }
}
