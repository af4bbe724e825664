/*
 * ShapePropertyFlyoutView hosts the flyout control over the canvas. It places the flyout against a
 * shape's bounds and scales it by the inverse of the canvas scale, so it keeps a constant
 * on-screen size. Positioning is posted to the UI dispatcher and skipped when the bounds and scale
 * have not changed since the last placement. On each frame the provider reads visibility, bounds,
 * scale and a layout seed from the view model and pushes them into the view. A change in the seed
 * forces the view to reposition.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;
using Pelberia.Client.Controls.Avalonia.Interop;
using Pelberia.Client.Controls.TextOverlay.ViewModels;
using Pelberia.Client.Controls.TextOverlay.ViewModels.Helpers;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Skia.Interop;
using Pelberia.Client.Skia.Layout;
using SkiaSharp;

namespace Pelberia.Client.Controls.TextOverlay.Avalonia.Interop
{
    /// <summary>
    /// Hosts the Avalonia per-shape property flyout as a native control.
    /// </summary>
    public class ShapePropertyFlyoutView : AvaloniaInteropControlView<Controls.ShapePropertyFlyout>
    {
        /// <summary>
        /// This Z-index is applied to both the host panel and the control so the flyout sits above
        /// sibling content.
        /// </summary>
        private const int FlyoutZIndex = 1000;
        /// <summary>
        /// These are the target shape bounds in canvas units, supplied through SetShapeBounds.
        /// </summary>
        private SKRect _shapeBounds;
        private bool _positionUpdatePending;
        /// <summary>
        /// A value of 1 means no scaling.
        /// </summary>
        private float _inverseDisplayScale = 1f;
        /// <summary>
        /// These hold the bounds and scale last applied. While the last bounds are empty,
        /// NeedsPositionUpdate reports stale. The NaN scale never compares greater than the
        /// tolerance, so it does not trigger an update on its own.
        /// </summary>
        private SKRect _lastShapeBounds = SKRect.Empty;
        private float _lastInverseDisplayScale = float.NaN;

        public ShapePropertyFlyoutView()
        {
            Initialize();
            // Clipping is turned off on both the panel and the control so the flyout can draw past
            // their bounds.
            ParentPanel.ClipToBounds = false;
            ParentPanel.ZIndex = FlyoutZIndex;
            Control.ClipToBounds = false;
        }

        protected override bool FocusControlWhenShown => false;

        public void SetDisplayScale(float canvasUniformScale)
        {
            // A scale of zero or below falls back to 1. For example, a scale of 2 gives 0.5.
            _inverseDisplayScale = canvasUniformScale > 0f
                ? 1f / canvasUniformScale
                : 1f;
        }

        public void SetShapeBounds(SKRect shapeBounds)
        {
            _shapeBounds = shapeBounds;
        }

        public void InvalidatePosition()
        {
            // Clearing the last bounds makes the next Render treat the position as stale.
            _lastShapeBounds = SKRect.Empty;
        }

        public override void Render(SKCanvas canvas, SKImageInfo info, RenderLayerType layerType)
        {
            if (IsDisposed)
            {
                return;
            }

            // The view renders itself even when hidden. Positioning happens only while the view is
            // visible and its position is stale.
            RenderSelf(canvas, info);
            if (Hidden)
            {
                return;
            }

            if (!NeedsPositionUpdate())
            {
                return;
            }

            SchedulePositionUpdate();
        }

        protected override void OnHiddenChanged(bool isHidden)
        {
            // Hiding takes effect on the control before the base handler runs. Showing clears the
            // last bounds and schedules a fresh placement.
            if (isHidden && Control != null)
            {
                Control.IsVisible = false;
            }

            base.OnHiddenChanged(isHidden);
            if (!isHidden)
            {
                _lastShapeBounds = SKRect.Empty;
                SchedulePositionUpdate();
            }
        }

        /// <summary>
        /// The rect argument is ignored, and placement always uses the stored shape bounds.
        /// </summary>
        protected override void PositionControl(SKRect rect)
        {
            if (Control == null || _shapeBounds.IsEmpty)
            {
                return;
            }

            // Clearing the minimum sizes and measuring with unbounded space gives the control's
            // natural content size.
            Control.ClearValue(Layoutable.MinWidthProperty);
            Control.ClearValue(Layoutable.MinHeightProperty);
            var available = new global::Avalonia.Size(double.PositiveInfinity, double.PositiveInfinity);
            Control.Measure(available);
            var d = Control.DesiredSize;
            // If the natural size is under 1 in either dimension, the method forces a layout pass
            // and measures again. If it is still too small, it gives up without recording the
            // last-applied values, so a later Render can try again.
            if (d.Width < 1 || d.Height < 1)
            {
                Control.UpdateLayout();
                Control.Measure(available);
                d = Control.DesiredSize;
                if (d.Width < 1 || d.Height < 1)
                {
                    return;
                }
            }

            // The desired size is converted to canvas units before anchoring. For example, 200x80
            // at an inverse scale of 0.5 becomes 100x40.
            var layout = ShapePropertyFlyoutAnchor.ComputeLayout(
                _shapeBounds,
                new SKSize(
                    (float)(d.Width * _inverseDisplayScale),
                    (float)(d.Height * _inverseDisplayScale)),
                TextOverlayDefaults.CanvasSize);

            if (layout.Frame.IsEmpty)
            {
                return;
            }

            var controlWidth = d.Width;
            // The render transform scales around the horizontal center, so the left edge is moved
            // out by half the shrink. For example, width 200 at 0.5 gives a shift of 50, and the
            // visible left edge then lands on Frame.Left.
            var scaleOffset = (1f - _inverseDisplayScale) / 2f;
            var left = layout.Frame.Left - (float)(d.Width * scaleOffset);
            // Below placement scales from the top edge, so top stays as it is. Otherwise scaling
            // is anchored at the bottom edge, and the control is raised by Height*(1-inverse) so
            // its scaled visible top lands on Frame.Top.
            var top = layout.Placement == ShapePropertyFlyoutPlacement.Below
                ? layout.Frame.Top
                : layout.Frame.Top - (float)(d.Height * (1f - _inverseDisplayScale));

            Canvas.SetLeft(Control, left);
            Canvas.SetTop(Control, top);
            // NaN width and height let the control size itself to its content.
            Control.Width = double.NaN;
            Control.Height = double.NaN;
            Control.ZIndex = FlyoutZIndex;
            Control.RenderTransform = new ScaleTransform(_inverseDisplayScale, _inverseDisplayScale);
            Control.RenderTransformOrigin = layout.Placement switch
            {
                ShapePropertyFlyoutPlacement.Below => new RelativePoint(0.5, 0, RelativeUnit.Relative),
                _ => new RelativePoint(0.5, 1, RelativeUnit.Relative)
            };

            // Recording the applied bounds and scale stops repeated renders from posting new
            // placements while nothing has changed.
            _lastShapeBounds = _shapeBounds;
            _lastInverseDisplayScale = _inverseDisplayScale;
            LastControlPosition = SKRect.Create(left, top, (float)controlWidth * _inverseDisplayScale, (float)d.Height * _inverseDisplayScale);
        }

        private bool NeedsPositionUpdate()
        {
            // The position counts as stale when the bounds differ, the scale has moved by more
            // than 0.0001, or the view has never been placed.
            return _shapeBounds != _lastShapeBounds
                || Math.Abs(_inverseDisplayScale - _lastInverseDisplayScale) > 0.0001f
                || _lastShapeBounds.IsEmpty;
        }

        private void SchedulePositionUpdate()
        {
            // Calls are coalesced, so only one placement is queued at a time.
            if (_positionUpdatePending)
            {
                return;
            }

            _positionUpdatePending = true;
            Dispatcher.UIThread.Post(() =>
            {
                // The flag is cleared before the checks. A hide or dispose that happens between
                // posting and running drops the placement but still allows later ones.
                _positionUpdatePending = false;
                if (IsDisposed || Hidden || Control == null)
                {
                    return;
                }

                PositionControl(SKRect.Empty);
            }, DispatcherPriority.MaxValue);
        }
    }

    /// <summary>
    /// Supplies native overlay content for the text-overlay canvas.
    /// </summary>
    public sealed class TextOverlayCanvasNativeOverlayProvider : ICanvasNativeOverlayProvider
    {
        private readonly TextOverlayCanvasViewModel _viewModel;
        private readonly ShapePropertyFlyoutView _flyoutView;
        /// <summary>
        /// This starts at 0. Any different seed from the view model forces the flyout to
        /// reposition.
        /// </summary>
        private int _lastLayoutSeed;

        public TextOverlayCanvasNativeOverlayProvider(TextOverlayCanvasViewModel viewModel)
        {
            _viewModel = viewModel;
            _flyoutView = new ShapePropertyFlyoutView();
            // The flyout's bindings resolve against the canvas view model.
            _flyoutView.Control.DataContext = viewModel;
        }

        public INativeControlProvider NativeOverlay => _flyoutView;

        public bool IsNativeOverlayVisible => _viewModel.IsShapePropertyFlyoutVisible;

        public SKRect NativeOverlayFrame => _viewModel.ShapePropertyFlyoutShapeBounds;

        public void SyncVisibility()
        {
            _flyoutView.Hidden = !IsNativeOverlayVisible;
        }

        /// <summary>
        /// The steps run in this order: sync visibility, stop if hidden, invalidate on a seed
        /// change, push the scale and bounds, lay out, then render in the popup layer.
        /// </summary>
        public void SyncToCanvas(SKCanvas canvas, SKImageInfo info)
        {
            SyncVisibility();

            if (!IsNativeOverlayVisible)
            {
                return;
            }

            if (_lastLayoutSeed != _viewModel.ShapePropertyFlyoutLayoutSeed)
            {
                _lastLayoutSeed = _viewModel.ShapePropertyFlyoutLayoutSeed;
                _flyoutView.InvalidatePosition();
            }

            _flyoutView.SetDisplayScale(_viewModel.ShapePropertyFlyoutCanvasUniformScale);
            _flyoutView.SetShapeBounds(_viewModel.ShapePropertyFlyoutShapeBounds);
            _flyoutView.Hidden = false;
            _flyoutView.Layout(NativeOverlayFrame);
            _flyoutView.Render(canvas, info, RenderLayerType.Popup);
        }
    }

    /// <summary>
    /// Attaches native overlay support to a canvas view model.
    /// </summary>
    public static class TextOverlayCanvasNativeOverlayRegistration
    {
        public static void Attach(TextOverlayCanvasViewModel viewModel)
        {
            // A null view model, or one that already has a provider, is left unchanged, so
            // repeated calls never replace the existing overlay.
            if (viewModel == null || viewModel.NativeOverlayProvider != null)
            {
                return;
            }

            viewModel.AttachNativeOverlay(new TextOverlayCanvasNativeOverlayProvider(viewModel));
        }
    }
}
