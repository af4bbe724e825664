/*
 * A popup whose visibility follows IsOpen. When it isn't light-dismissable, it also follows the
 * parent window: minimizing, deactivating or hiding the window hides the popup host, and the
 * reverse shows it. When PlacementModeEx is set, the popup recomputes its placement each time the
 * window moves or the parent's layout updates. Subscriptions are made in Opened, gathered into one
 * CompositeDisposable, and disposed on Closed or when the popup leaves the logical tree.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Primitives.PopupPositioning;
using Avalonia.Layout;
using Avalonia.LogicalTree;
using Avalonia.Media;
using Avalonia.Rendering;
using Avalonia.VisualTree;

namespace Pelberia.Controls
{
    public class PopupEx : Popup
    {
        private IDisposable? _onOpenDisposable;

        public PopupEx()
        {
            // Binds IsVisible to IsOpen, so a closed popup is also invisible.
            this[!IsVisibleProperty] = this[!IsOpenProperty];
            Opened += OnOpened;
            Closed += OnClosed;
        }

        private void OnClosed(object sender, EventArgs e)
        {
            _onOpenDisposable?.Dispose();
            _onOpenDisposable = null;
        }

        /// <summary>
        /// Uses the visual root of Parent. If Parent isn't in a visual tree, it takes the first
        /// logical ancestor that has one. The result is null when that root isn't a Window.
        /// </summary>
        private Window GetParentWindow()
        {
            var parentVisual = (Visual)Parent;
            var visualRoot = parentVisual.GetVisualRoot();
            if (visualRoot == null)
            {
                visualRoot = Parent.GetLogicalAncestors()
                    .OfType<Visual>()
                    .Select(c=>c.GetVisualRoot())
                    .FirstOrDefault(w => w != null);
            }
            return visualRoot as Window;
        }

        private void OnOpened(object? sender, EventArgs e)
        {
            if (!IsLightDismissEnabled)
            {
                var window = GetParentWindow();
                if (window != null)
                {
                    // Skip(1) drops the current value that GetObservable emits on subscribe, so
                    // only later changes toggle the host. Each of the three streams sets
                    // visibility from its own latest change, so the last change among them wins.
                    var stateDisposable = window.GetObservable(Window.WindowStateProperty)
                        .Skip(1)
                        .Subscribe(s => SetVisibleInternal(s != WindowState.Minimized));
                    var activatedDisposable = window.GetObservable(WindowBase.IsActiveProperty)
                        .Skip(1)
                        .Subscribe(active =>
                        {
                            SetVisibleInternal(active);
                        });
                    var visibilityDisposable = window.GetObservable(IsVisibleProperty)
                        .Skip(1)
                        .Subscribe(v => SetVisibleInternal(v));
                    _onOpenDisposable = new CompositeDisposable(
                        stateDisposable,
                        activatedDisposable,
                        visibilityDisposable
                    );
                }
            }

            // The new subscriptions are combined with any made above, so a single Dispose releases
            // both sets.
            if (PlacementModeEx != PopupPlacementModeEx.None)
            {
                var window = GetParentWindow();
                if (window != null)
                {
                    var wind = Observable.FromEventPattern(window, nameof(Window.PositionChanged))
                        .Subscribe(_ => InvalidatePosition());
                    var sub = Observable.FromEventPattern(Parent!, nameof(Layoutable.LayoutUpdated))
                        .Subscribe(v => InvalidatePosition());
                    _onOpenDisposable = new CompositeDisposable(
                        wind,
                        sub,
                        _onOpenDisposable ?? Disposable.Empty
                    );
                }
                // Places the popup once right away instead of waiting for the first move or layout
                // event.
                InvalidatePosition();
            }
        }

        /// <summary>
        /// Host is null while the popup has no host, and then this does nothing.
        /// </summary>
        private void SetVisibleInternal(bool value)
        {
            if (value)
            {
                Host?.Show();
            }
            else
            {
                Host?.Hide();
            }
        }

        private void InvalidatePosition()
        {
            var control = ValidPlacementTarget;
            // The target's bounds aren't final until it is arranged, so placement waits for a
            // later layout event.
            if(control == null || !control.IsArrangeValid)
                return;
            switch(PlacementModeEx)
            {
                case PopupPlacementModeEx.Center:
                    WindowHack.PopupCenterHack();
                    // A 1x1 rectangle centred in the target: a 200x100 target gives (99.5, 49.5,
                    // 1, 1). Anchor and gravity None then centre the popup on that point. Values
                    // other than Center and TopRight change nothing.
                    PlacementRect = new Rect(control.Bounds.Size).CenterRect(new Rect(0, 0, 1, 1));
                    SetPlacement(PlacementMode.AnchorAndGravity, PopupAnchor.None, PopupGravity.None);
                    break;
                case PopupPlacementModeEx.TopRight:
                    // Above the target, the popup's right edge on the target's right edge.
                    PlacementRect = null;
                    SetPlacement(PlacementMode.AnchorAndGravity, PopupAnchor.TopRight, PopupGravity.TopLeft);
                    break;
            }
        }

        private void SetPlacement(PlacementMode placement, PopupAnchor anchor, PopupGravity gravity)
        {
            PlacementAnchor = anchor;
            PlacementGravity = gravity;
            // When the popup doesn't fit, it may slide or flip on both axes but resize only
            // horizontally.
            PlacementConstraintAdjustment =
                PopupPositionerConstraintAdjustment.SlideX | PopupPositionerConstraintAdjustment.SlideY |
                PopupPositionerConstraintAdjustment.FlipX | PopupPositionerConstraintAdjustment.FlipY |
                PopupPositionerConstraintAdjustment.ResizeX;
            // Setting the placement moves an open popup to it.
            Placement = placement;
        }

        public static readonly  DirectProperty<PopupEx, PopupPlacementModeEx> PlacementModeExProperty =
            AvaloniaProperty.RegisterDirect<PopupEx, PopupPlacementModeEx>(nameof(PlacementModeEx), c => c.PlacementModeEx, (c, v) => c.PlacementModeEx = v);

        private PopupPlacementModeEx _placementModeEx;
        public PopupPlacementModeEx PlacementModeEx
        {
            get => _placementModeEx;
            set => SetAndRaise(PlacementModeExProperty, ref _placementModeEx, value);
        }

        protected override void OnDetachedFromLogicalTree(LogicalTreeAttachmentEventArgs e)
        {
            base.OnDetachedFromLogicalTree(e);
            _onOpenDisposable?.Dispose();
            _onOpenDisposable = null;
        }

        /// <summary>
        /// Falls back to the logical parent when no PlacementTarget is set.
        /// </summary>
        private Control? ValidPlacementTarget => PlacementTarget ?? (Control?)Parent;

        private void PrepareIfNeeded()
        {
            
        }
    }
}
