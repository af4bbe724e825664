/*
 * Records each drawing layer of a Skia-backed Avalonia control into an SKPicture and replays the
 * pictures through a custom draw operation. SKElementCustom keeps one RenderLayerInfo per type
 * returned by GetSupportedLayerTypes. RequestRender marks a layer dirty, and the next Render
 * re-records each dirty, resized or missing layer by calling OnPaintCanvas with a recording
 * canvas. Each layer's lock guards its front picture, which Render swaps and CaptureLayers leases,
 * and which detach or Dispose release. The draw operation holds those leases until it is disposed
 * and paints the layers in list order at the combined opacity of the control and its ancestors.
 * SkiaCanvasHost is a separate presenter that hosts an interactive canvas view, takes its view
 * model from DataContext and darkens its output while disabled.
 */
using Avalonia;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Media;
using Avalonia.Platform;
using Avalonia.Rendering;
using Avalonia.Rendering.SceneGraph;
using Avalonia.Skia;
using Avalonia.VisualTree;
using Avalonia.Threading;
using Avalonia.Media.Imaging;
using System;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using ReactiveUI;
using Pelberia.Client.Controls.Skia.ViewModels;
using SkiaSharp;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Pelberia.Client.Skia.Layout;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media.Immutable;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Skia.Views;
using Rect = Avalonia.Rect;
using Point = Avalonia.Point;

namespace Pelberia.Client.Controls.Avalonia
{
    /// <summary>
    /// Per-layer render state shared by Render, RequestRender and teardown. Front and the methods
    /// that touch it are guarded by SyncRoot, while RecreatePicture is volatile so it can also be
    /// read and written outside that lock.
    /// </summary>
    internal class RenderLayerInfo
    {
        public RenderLayerInfo(RenderLayerType type)
        {
            SyncRoot = new object();
            Type = type;
        }

        public object SyncRoot { get; }
        public RenderLayerType Type { get; }

        /// <summary>
        /// Wrapper around the current picture; a re-record replaces it as a whole rather than
        /// changing it.
        /// </summary>
        public SharedSKPicture? Front { get; private set; }

        private volatile bool _recreatePicture;

        public bool RecreatePicture
        {
            get => this._recreatePicture;
            set => this._recreatePicture = value;
        }

        public SKPicture? FrontPicture => Front?.Picture;

        /// <summary>
        /// Replaces Front with a new picture and releases the previous one.
        /// Caller is responsible for holding SyncRoot for the duration of the call.
        /// </summary>
        public void SwapFrontPicture(SKPicture? newPicture)
        {
            // Front is assigned before the old wrapper is disposed, so a reader holding the lock
            // never sees a released wrapper. A null picture simply clears the layer.
            var oldFront = Front;
            Front = newPicture == null ? null : new SharedSKPicture(newPicture);
            oldFront?.Dispose();
        }

        /// <summary>
        /// Acquires a reference to the current Front for transfer to a deferred draw operation.
        /// Returns null if Front is null. Caller MUST dispose the returned lease.
        /// Caller is responsible for holding SyncRoot for the duration of the call.
        /// </summary>
        public SKPictureLease? CaptureFront() => Front?.Acquire();

        /// <summary>
        /// Releases Front and clears it.
        /// Caller is responsible for holding SyncRoot for the duration of the call.
        /// </summary>
        public void DisposePictures()
        {
            // With Front null, the next Render finds no picture and records this layer again.
            var oldFront = Front;
            Front = null;
            oldFront?.Dispose();
        }
    }

    [DefaultEvent("PaintSurface")]
    [DefaultProperty("Name")]
    public abstract class SKElementCustom : UserControl, IDisposable
    {
        /// <summary>
        /// One recorder serves every layer; Render uses it for one layer at a time.
        /// </summary>
        private readonly SKPictureRecorder _recorder = new SKPictureRecorder();
        private readonly bool _isDesignMode;

        /// <summary>
        /// Layer order follows GetSupportedLayerTypes and fixes the paint order: earlier layers are
        /// drawn first, beneath later ones.
        /// </summary>
        ReadOnlyCollection<RenderLayerInfo> Layers { get; }

        /// <summary>
        /// Called once, from the base constructor. A type returned twice gives two layers, and
        /// RequestRender only ever reaches the first of them.
        /// </summary>
        protected abstract IEnumerable<RenderLayerType> GetSupportedLayerTypes();
        
        protected SKElementCustom()
        {
            _isDesignMode = global::Avalonia.Controls.Design.IsDesignMode;
            // This call runs before any derived constructor body, so an override must not rely on
            // fields that its own constructor sets.
            var list = GetSupportedLayerTypes().Select(t=>new RenderLayerInfo(t)).ToList();
            Layers = new ReadOnlyCollection<RenderLayerInfo>(list);
        }

        protected void RequestRender(RenderLayerType layerType)
        {
            // Types not listed by GetSupportedLayerTypes are ignored. The flag only marks the
            // layer; the re-recording itself happens in the Render that InvalidateVisual triggers.
            var layer = Layers.FirstOrDefault(i => i.Type == layerType);
            if (layer == null)
                return;
            
            layer.RecreatePicture = true;
            InvalidateVisual();
        }

        public override void Render(DrawingContext context)
        {
            base.Render(context);

            // In the designer nothing is recorded or drawn.
            if (_isDesignMode)
                return;

            if (!IsVisible)
                return;

            // Bounds are truncated to whole pixels, e.g. 100.7 x 50.2 becomes 100 x 50. A
            // zero-sized control returns before any draw operation is queued.
            var size = new SKSizeI((int)this.Bounds.Width, (int)this.Bounds.Height);
            if (size.Width <= 0 || size.Height <= 0)
                return;

            var layersToRecreate = new List<RenderLayerInfo>();
            foreach(var layer in Layers)
            {
                lock (layer.SyncRoot)
                {
                    // A picture whose cull rectangle no longer matches the control size is
                    // re-recorded, e.g. after a resize from 100 x 50 to 120 x 50.
                    var mustRecreateByResize = layer.FrontPicture != null && layer.FrontPicture.CullRect.Size.ToSizeI() != size;
                    if (layer.RecreatePicture || mustRecreateByResize || layer.FrontPicture == null)
                    {
                        // The flag is cleared under the lock before recording starts. A
                        // RequestRender that arrives during the recording sets it again, and a
                        // later Render handles it rather than losing it.
                        layer.RecreatePicture = false;

                        layersToRecreate.Add(layer);
                    }
                }
            }

            // Passed to OnPaintCanvas to describe the target size and pixel format; the canvas
            // itself only records commands.
            var info = new SKImageInfo(size.Width, size.Height, SKImageInfo.PlatformColorType, SKAlphaType.Premul);
            foreach (var layer in layersToRecreate)
            {
                // create the SKPicture recording
                using (var canvas = _recorder.BeginRecording(new SKRect(0, 0, size.Width, size.Height)))
                {
                    // The derived class paints the layer identified by layer.Type onto the
                    // recording canvas.
                    OnPaintCanvas(new SKPaintCanvasEventArgs(canvas, info, layer.Type));

                    // flush the recording operations to the picture
                    canvas.Flush();

                    // Recording runs outside the layer lock; only the swap of the finished picture
                    // takes it.
                    var newFront = _recorder.EndRecording();

                    lock (layer.SyncRoot)
                    {
                        layer.SwapFrontPicture(newFront);
                    }
                }
            }

            double opacity = GetOpacity();

            // Capture a lease on each layer's picture while holding the layer's SyncRoot,
            // so the picture stays alive until the deferred draw operation has run.
            var capturedPictures = CaptureLayers();

            // Every Render queues a new draw operation. It takes over the captured leases and
            // releases them when it is disposed.
            context.Custom(new CustomDrawOp(new Rect(0, 0, this.Bounds.Width, this.Bounds.Height), capturedPictures, opacity));
        }

        private List<SKPictureLease?> CaptureLayers()
        {
            // Holds one entry per layer, in layer order, with null for a layer that has no
            // picture, so positions stay aligned with Layers.
            var pictures = new List<SKPictureLease?>(Layers.Count);
            foreach (var layer in Layers)
            {
                lock (layer.SyncRoot)
                {
                    pictures.Add(layer.CaptureFront());
                }
            }

            return pictures;
        }

        internal sealed class CustomDrawOp : ICustomDrawOperation, IEquatable<ICustomDrawOperation>, IDisposable
        {
            // Layer pictures captured when the operation was created. Each lease keeps its
            // picture alive until this operation is disposed, even if the layer swaps or
            // releases its front picture in the meantime.
            private IReadOnlyList<SKPictureLease?>? _pictures;
            private readonly double _opacity;

            /// <summary>
            /// A single paint shared by all operations; its alpha is set before each picture is
            /// drawn.
            /// </summary>
            private static readonly SKPaint OpacityPaint = new SKPaint() { Color = SKColors.White };

            public CustomDrawOp(Rect bounds, IReadOnlyList<SKPictureLease?>? pictures, double opacity)
            {
                _pictures = pictures;
                _opacity = opacity;
                Bounds = bounds;
            }

            public void Dispose()
            {
                // _pictures is cleared before the leases are released, so a second Dispose finds
                // null and does nothing.
                var picturesToDispose = _pictures;
                _pictures = null;
                if (picturesToDispose == null)
                    return;

                foreach (var lease in picturesToDispose)
                    lease?.Dispose();
            }

            public Rect Bounds { get; }

            /// <summary>
            /// Reports every point as a hit.
            /// </summary>
            public bool HitTest(Point p) => true;

            /// <summary>
            /// Reference equality makes each operation distinct from the one created by the
            /// previous Render.
            /// </summary>
            public bool Equals(ICustomDrawOperation? other) => ReferenceEquals(this, other);

            /// <summary>
            /// Draw a picture with opacity to support animations like opacity bindings to ViewModels.
            /// </summary>
            internal static void DrawPictureWithOpacity(SKCanvas canvas, SKPicture? picture, double opacity)
            {
                // Skips missing or released pictures, and output that would be fully transparent.
                if (picture == null || picture!.Handle == IntPtr.Zero || opacity <= 0) return;

                // The alpha scales the whole picture, e.g. opacity 0.4 gives (byte)(0.4 * 255) =
                // 102.
                OpacityPaint.Color = SKColors.White.WithAlpha((byte)(opacity * 255));

                canvas.DrawPicture(picture, OpacityPaint);
            }

            /// <summary>
            /// Draws every captured layer picture onto the surface with the given opacity.
            /// </summary>
            internal static void PaintLayers(SKSurface surface, IReadOnlyList<SKPictureLease?>? pictures, double opacity)
            {
                if (pictures == null)
                    return;

                foreach (var lease in pictures)
                {
                    DrawPictureWithOpacity(surface.Canvas, lease?.Picture, opacity);
                }
            }

            public void Render(ImmediateDrawingContext context)
            {
                // Drawing needs direct access to the Skia surface; on a backend without this
                // feature nothing is drawn.
                var leaseFeature = context.TryGetFeature<ISkiaSharpApiLeaseFeature>();
                if (leaseFeature == null)
                    return;

                using (var lease = leaseFeature.Lease())
                {
                    var surface = lease.SkSurface;
                    if (surface == null)
                        return;
                    PaintLayers(surface, _pictures, _opacity);
                }
            }
        }

        private double GetOpacity()
        {
            // Multiplies the control's opacity by that of every ancestor, e.g. 0.5 on the control
            // under a 0.8 parent gives 0.4. The sequence starts with the control itself, so
            // Aggregate always has at least one element.
            return this.GetSelfAndVisualAncestors().Select(a => a.Opacity).Aggregate((d1, d2) => d1 * d2);
        }

        protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
        {
            foreach (var layer in Layers)
            {
                lock (layer.SyncRoot)
                {
                    // Pictures are released on detach. Because Front becomes null, the first
                    // Render after reattachment records every layer again.
                    if (layer.FrontPicture != null)
                        layer.RecreatePicture = true;

                    layer.DisposePictures();
                }
            }
            base.OnDetachedFromVisualTree(e);
        }

        public virtual void Dispose()
        {
            foreach (var layer in Layers)
            {
                lock (layer.SyncRoot)
                {
                    layer.DisposePictures();
                }
            }
            // The recorder is released after the layer pictures.
            _recorder.Dispose();
        }

        protected abstract void OnPaintCanvas(SKPaintCanvasEventArgs e);
    }


    /// <summary>
    /// Presenter that hosts an InteractiveCanvasView and forwards options, input and overlay
    /// registration to it.
    /// </summary>
    public class SkiaCanvasHost : BitmapViewPresenter
    {
        private readonly InteractiveCanvasView _view;
        private bool _localIsEnabled;
        /// <summary>
        /// Drawn over the painted content while the control is disabled; Darken blending with
        /// translucent black dims it.
        /// </summary>
        readonly SKPaint _disabledPaint = new SKPaint() { BlendMode = SKBlendMode.Darken, Color = SKColors.Black.WithAlpha(80) };
        readonly CompositeDisposable _disposables = new CompositeDisposable();

        public bool DisposeViewModel
        {
            get => _view.DisposeViewModel;
            set => _view.DisposeViewModel = value;
        }

        public bool HasBackground
        {
            get => _view.HasBackground;
            set => _view.HasBackground = value;
        }

        public SkiaCanvasHost()
        {
            _view = new InteractiveCanvasView(this);

            SetView(_view);

            // A DataContext that is not a CanvasViewModel sets the view model to null.
            this.DataContextChanged += (_, _) => _view.ViewModel = this.DataContext as CanvasViewModel;

            // WhenAnyValue also reports the current value when the subscription is made, so
            // _localIsEnabled starts in step with IsEnabled. Each change then triggers a repaint.
            this.WhenAnyValue(p => p.IsEnabled).Subscribe(value =>
            {
                _localIsEnabled = value;
                this.InvalidateVisual();
            }).DisposeWith(_disposables);
        }

        private void RequestLayout()
        {
            this.InvalidateMeasure();
        }


        public override void OnPaintCanvas(SKCanvas canvas, SKImageInfo info, RenderLayerType layerType)
        {
            // The dimming rectangle is drawn after the base paint so it covers that content, and
            // it spans the full info size.
            base.OnPaintCanvas(canvas, info, layerType);

            if (!_localIsEnabled)
            {
                var rect = SKRect.Create(new SKSize(info.Width, info.Height));

                canvas.DrawRect(rect, _disabledPaint);
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // The view and the IsEnabled subscription are released only on an explicit dispose.
            if(disposing)
            {
                _view.Dispose();
                _disposables.Dispose();
            }
        }

        public void ForwardMouseDown(MouseEventData mouseData)
        {
            this._view.MouseDown(mouseData);
        }

        public void RefreshNativeOverlayRegistration()
        {
            _view.RefreshNativeOverlayRegistration();
        }
    }
}
