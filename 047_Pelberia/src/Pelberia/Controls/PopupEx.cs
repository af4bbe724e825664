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
    /// <summary>
    /// Popup that follows its parent window's state and can place itself centred on, or
    /// right-aligned to, its target.
    /// </summary>
    public class PopupEx : Popup
    {
        private IDisposable? _onOpenDisposable;
        private CenterFakeVisual _center;

        public PopupEx()
        {
            // Binding IsVisible to IsOpen keeps the popup control itself visible only while it is
            // open.
            this[!IsVisibleProperty] = this[!IsOpenProperty];
            Opened += OnOpened;
            Closed += OnClosed;
        }

        private void OnClosed(object sender, EventArgs e)
        {
            // Drops all window and layout subscriptions made in OnOpened so a closed popup no
            // longer reacts to the window.
            _onOpenDisposable?.Dispose();
            _onOpenDisposable = null;
        }

        private Window GetParentWindow()
        {
            // Parent must be a visual here; a null Parent throws.
            var parentVisual = (IVisual)Parent;
            var visualRoot = parentVisual.VisualRoot;
            if (visualRoot == null)
            {
                // Falls back to the first logical ancestor that already has a visual root, for a
                // parent not yet in the visual tree.
                visualRoot = Parent.GetLogicalAncestors()
                    .OfType<IVisual>()
                    .Select(c=>c.VisualRoot)
                    .FirstOrDefault(w => w != null);
            }
            // Returns null when the root is not a Window, for example another popup root; callers
            // then skip window tracking.
            return visualRoot as Window;
        }

        private void OnOpened(object? sender, EventArgs e)
        {
            // Only a popup that stays open needs to follow the window; other popups close on their
            // own.
            if (StaysOpen)
            {
                var window = GetParentWindow();
                if (window != null)
                {
                    // Skip(1) drops the current value delivered on subscribe, so only later
                    // changes show or hide the host.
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
                    // This assignment replaces any earlier value, so it must run before the
                    // placement block, which wraps it.
                    _onOpenDisposable = new CompositeDisposable(
                        stateDisposable,
                        activatedDisposable,
                        visibilityDisposable
                    );
                }
            }

            // Placement is recalculated whenever the window moves or the parent lays out again.
            if (PlacementModeEx != PopupPlacementModeEx.None)
            {
                var window = GetParentWindow();
                if (window != null)
                {
                    var wind = Observable.FromEventPattern(window, nameof(Window.PositionChanged))
                        .Subscribe(_ => InvalidatePosition());
                    var sub = Observable.FromEventPattern(Parent!, nameof(Layoutable.LayoutUpdated))
                        .Subscribe(v => InvalidatePosition());
                    // Wraps the state subscriptions from above so one Dispose releases both
                    // groups.
                    _onOpenDisposable = new CompositeDisposable(
                        wind,
                        sub,
                        _onOpenDisposable ?? Disposable.Empty
                    );
                }
                // Runs once immediately even when no parent window was found.
                InvalidatePosition();
            }
        }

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
            // Positioning needs arranged bounds; before arrange the target's Bounds are not yet
            // usable.
            if(control == null || !control.IsArrangeValid)
                return;
            switch(PlacementModeEx)
            {
                case PopupPlacementModeEx.Center:
                    WindowHack.PopupCenterHack();
                    // One fake visual is reused and re-pointed at the current target on every
                    // call.
                    _center = _center ?? new CenterFakeVisual();
                    var visual = _center.Update(control);
                    // Anchoring to a 1x1 rect at the target's centre with no anchor or gravity
                    // centres the popup there, offsets added.
                    Host?.ConfigurePosition(
                        visual, 
                        Avalonia.Controls.PlacementMode.AnchorAndGravity, 
                        new Point(HorizontalOffset, VerticalOffset),
                        PopupAnchor.None,
                        PopupGravity.None,
                        PopupPositionerConstraintAdjustment.SlideX | PopupPositionerConstraintAdjustment.SlideY |
                        PopupPositionerConstraintAdjustment.FlipX | PopupPositionerConstraintAdjustment.FlipY |
                        PopupPositionerConstraintAdjustment.ResizeX);
                    break;
                case PopupPlacementModeEx.TopRight:
                    Host?.ConfigurePosition(
                        control, 
                        Avalonia.Controls.PlacementMode.Top,
                        new Point((HorizontalOffset - Child.Bounds.Width) + control.Bounds.Width, VerticalOffset),
                        PopupAnchor.None,
                        PopupGravity.None,
                        PopupPositionerConstraintAdjustment.SlideX | PopupPositionerConstraintAdjustment.SlideY |
                        PopupPositionerConstraintAdjustment.FlipX | PopupPositionerConstraintAdjustment.FlipY |
                        PopupPositionerConstraintAdjustment.ResizeX);
                    break;
            }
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
        /// Without an explicit PlacementTarget the parent is used; a non-Control parent yields null
        /// and no positioning.
        /// </summary>
        private Control? ValidPlacementTarget => PlacementTarget ?? (Control?)Parent;

        private void PrepareIfNeeded()
        {
            
        } 

        /// <summary>
        /// Minimal visual standing in as a placement anchor; it is never rendered and reports
        /// itself always attached.
        /// </summary>
        private class CenterFakeVisual : AvaloniaObject, IVisual
        {
            public IVisual Update(Control control)
            {
                VisualParent = control;
                VisualRoot = control.GetVisualRoot();
                // A 1x1 rect centred in the target's bounds, in the target's parent coordinates
                // like Bounds.
                Bounds = control.Bounds.CenterRect(new Rect(0, 0, 1, 1));
                return this;
            }

            public Rect Bounds { get; private set; }

            bool IVisual.IsAttachedToVisualTree => true;

            public IRenderRoot? VisualRoot { get; private set; }

            public IVisual? VisualParent { get; private set; }

            double IVisual.Opacity { get; set; }

            int IVisual.ZIndex { get; set; }

            bool IVisual.ClipToBounds { get; set; }

            Geometry IVisual.Clip { get; set; }

            bool IVisual.IsVisible { get; set; }

            IBrush IVisual.OpacityMask { get; set; }

            ITransform IVisual.RenderTransform { get; set; }

            RelativePoint IVisual.RenderTransformOrigin { get; set; }

            IAvaloniaReadOnlyList<IVisual> IVisual.VisualChildren { get; }

            void IVisual.InvalidateVisual()
            {
            }

            void IVisual.Render(DrawingContext context)
            {
            }

            bool IVisual.IsEffectivelyVisible { get; }

            public event EventHandler<VisualTreeAttachmentEventArgs>? DetachedFromVisualTree;

            public event EventHandler<VisualTreeAttachmentEventArgs>? AttachedToVisualTree;

            TransformedBounds? IVisual.TransformedBounds { get; set; }
        }
    }
}
