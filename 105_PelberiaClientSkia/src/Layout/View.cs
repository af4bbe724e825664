/*
 * Base of a view tree in which each View has a parent, a frame relative to that parent, a cached
 * absolute frame and a render layer. InvalidateLayout marks a view dirty and runs Layout again in
 * a continuation after InvalidateThrottleTimeout. Redraw requests travel up to the root view,
 * which merges them by layer and raises Invalidated once after the same delay. Render draws a view
 * only for its own layer and catches exceptions, drawing an error message in their place.
 * SuspendRendering takes the root's layout lock and resets its Suspended event until the returned
 * object is disposed.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using ReactiveUI;
using Serilog;
using Pelberia.Client.Skia.Interfaces;
using DynamicData;
using Pelberia.Client.Skia.Layout.Interfaces;
using SkiaSharp;

namespace Pelberia.Client.Skia.Layout
{
    public abstract class View : IDisposable
    {
        private bool _isHidden;
        /// <summary>
        /// Flags of the layers that are waiting for an Invalidated notification; they are read and
        /// changed on the root view under _invalidatedLayersSync.
        /// </summary>
        private RenderLayerType _invalidatedLayers;
        private readonly object _invalidatedLayersSync = new object();

        /// <summary>
        /// Cancelled when a newer throttled layout is scheduled, so only the latest delayed layout
        /// runs.
        /// </summary>
        private CancellationTokenSource _layoutToken;

        /// <summary>
        /// Last area passed to LayoutIfNeeded; a different area forces a new layout.
        /// </summary>
        private SKRect lastLayout;
        private SKRect? _absoluteFrame;
        public bool NeedsLayout { get; set; } = true;
        public virtual RenderLayerType RenderLayerType { get; set; } = RenderLayerType.Background;
        /// <summary>
        /// Starts signalled; RenderSuspender resets it on the root for the length of a suspension.
        /// </summary>
        protected readonly ManualResetEvent Suspended = new(true);
        protected readonly object LayoutLocker = new object();

        /// <summary>
        /// Created on first use; ResetAbsoluteFrame clears it only if it already exists, so it is
        /// never allocated just to be emptied.
        /// </summary>
        private readonly Lazy<RenderCache> _renderCache = new(() => new ());
        private bool _logError = true;

        public event Action<RenderLayerType> Invalidated;
        protected abstract void RenderSelf(SKCanvas canvas, SKImageInfo info);

        /// <summary>
        /// Delay in milliseconds used both by the throttled layout and by redraw notifications.
        /// </summary>
        public virtual int InvalidateThrottleTimeout => 20;
        public View Parent { get; set; }

        public virtual void MouseMove(MouseEventData eventData) { }
        public virtual void MouseDown(MouseEventData eventData) { }
        public virtual void MouseDoubleClick(MouseEventData eventData) { }
        public virtual void MouseUp(MouseEventData eventData) { }
        public virtual void MouseLeave(MouseEventData eventData) { }
        public virtual void MouseScroll(int deltaX, int deltaY, MouseEventData eventData) { }
        public virtual bool SupportsRightClick => false;

        public virtual SKRect LayoutFrame { get; set; }

        public virtual bool Hidden
        {
            get => _isHidden;
            set
            {
                if (_isHidden != value)
                {
                    _isHidden = value;
                    // Only hiding asks a parent Container to lay out again; showing the view does
                    // not.
                    if (value)
                    {
                        if (Parent is Container container)
                        {
                            container.InvalidateLayout();
                        }
                    }

                    OnHiddenChanged(_isHidden);
                }
            }
        }

        protected virtual void OnHiddenChanged(bool isHidden){}
        public virtual bool IsAttached => Parent != null;

        protected RenderCache RenderCache => _renderCache.Value;


        /// <summary>
        /// Layout happened
        /// </summary>
        public event Action LayoutUpdated;
        #region Name
        public string Name { get; set; }
        #endregion

        #region LayoutFrame
        /// <summary>
        /// Rank, the higher zIndex the see more (zIndex:2 will draw over zIndex:1) 
        /// </summary>
        public virtual uint ZIndex { get; set; }
        public SKRect AbsoluteFrame
        {
            get
            {
                // Cached until ResetAbsoluteFrame; a move of the parent alone does not clear this
                // cache. The cache is read once: a throttled layout on a pool thread may clear it
                // meanwhile.
                var frame = _absoluteFrame;
                if (frame == null)
                {
                    frame = GetAbsoluteFrame();
                    _absoluteFrame = frame;
                }
                return frame.Value;
            }
        }

        /// <summary>
        /// Adds LayoutFrame's offset to the parent's absolute origin: a parent at (100, 50) and a
        /// LayoutFrame at (10, 5) sized 20×20 give (110, 55, 130, 75). A view with no parent uses
        /// an empty rect, whose origin is (0, 0).
        /// </summary>
        protected virtual SKRect GetAbsoluteFrame()
        {
            var parentFrame = Parent?.AbsoluteFrame ?? SKRect.Empty;
            var absoluteOrigin = parentFrame.Location + LayoutFrame.Location;
            var absoluteSize = LayoutFrame.Size;

            return SKRect.Create(absoluteOrigin, absoluteSize);
        }

        public virtual void ResetAbsoluteFrame()
        {
            _absoluteFrame = null;
            if (_renderCache.IsValueCreated)
            {
                _renderCache.Value.Clear();
            }
        }
        #endregion
        #region Layout
        /// <summary>
        /// Layout the view
        /// </summary>
        /// <param name="available">Visible area of this View Layout in scope of its Parent.</param>
        public virtual void Layout(SKRect available)
        {
            LayoutFrame = available;
            NeedsLayout = false;
            // Clearing the cached absolute frame makes the next AbsoluteFrame read work from the
            // new LayoutFrame.
            ResetAbsoluteFrame();
            LayoutUpdated?.Invoke();
        }

        /// <summary>
        /// Layout if needed
        /// </summary>
        /// <param name="available">Visible area of this View Layout in scope of its Parent.</param>
        public virtual bool LayoutIfNeeded(SKRect available)
        {
            // lastLayout is set only after Layout returns, so if Layout throws, the same area is
            // laid out again on the next call.
            if (lastLayout != available || NeedsLayout)
            {
                Layout(available);
                lastLayout = available;
                Invalidate();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Layout requested
        /// </summary>
        public virtual void InvalidateLayout()
        {
            // Requests made while one is pending are ignored, so many calls within the throttle
            // window lead to at most one delayed layout.
            if (!NeedsLayout)
            {
                NeedsLayout = true;
                _layoutToken?.Cancel();
                _layoutToken = new CancellationTokenSource();
                Task.Delay(InvalidateThrottleTimeout, _layoutToken.Token)
                    .ContinueWith(t =>
                    {
                        // A newer InvalidateLayout cancelled this one.
                        if (t.IsCanceled)
                        {
                            return;
                        }

                        InvalidateLayoutInternal();
                        // Lays out again in the current LayoutFrame; no new area comes from the
                        // parent here.
                        Layout(LayoutFrame);
                        Invalidate();
                    })
                    .Forget((ex) =>
                    {
                        Log.Error(ex, "InvalidateLayout failed");
                    });
            }
        }

        protected virtual void InvalidateLayoutInternal()
        {
        }
        /// <summary>
        /// Assigns and requests a redraw only when the value differs by default equality, and
        /// returns whether it did.
        /// </summary>
        protected bool SetAndInvalidate<T>(ref T field, T value)
        {
            if (!EqualityComparer<T>.Default.Equals(field,value))
            {
                field = value;
                Invalidate();
                return true;
            }
            return false;
        }

        protected bool SetAndInvalidate<T>(Func<T> getter, Action<T> setter, T value)
        {
            if (!EqualityComparer<T>.Default.Equals(getter(), value))
            {
                setter(value);
                Invalidate();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Suspends on the root, so a suspension started from any child covers the whole tree.
        /// </summary>
        protected IDisposable SuspendRendering()
        {
            return new RenderSuspender(GetRootParent() ?? this);
        }

        private class RenderSuspender : IDisposable
        {
            private readonly View _host;

            private readonly bool _hasLayoutLock;

            internal RenderSuspender(View host)
            {
                _host = host;
                // Waits at most 250 ms for the layout lock; on timeout Suspended is still reset
                // but the lock is not held, and Dispose releases the lock only if it was taken.
                _hasLayoutLock = Monitor.TryEnter(_host.LayoutLocker, 250);
                _host.Suspended.Reset();
            }

            public void Dispose()
            {
                _host.Suspended.Set();

                if (_hasLayoutLock)
                {
                    Monitor.Exit(_host.LayoutLocker);
                }
            }
        }
        #endregion

        #region Render
        
        public virtual void Render(SKCanvas canvas, SKImageInfo info, RenderLayerType layerType)
        {
            if (ShouldRenderSelf(layerType))
            {
                try
                {
                    RenderSelf(canvas, info);
                    // A successful render turns logging back on, so in each unbroken run of
                    // failures only the first is logged.
                    _logError = true;
                }
                catch (Exception e)
                {
                    using var errorPaint = new SKPaint() { Color = SKColors.Red, TextSize = 30 };
                    canvas.DrawText("Internal render error", new SKPoint(20, 40), errorPaint);
                    if (_logError)
                    {
                        Log.Error(e, "Error during OnPaintCanvas");
                        _logError = false;
                    }
                }
            }
        }

        private bool ShouldRenderSelf(RenderLayerType layerType)
        {
            // Compared for equality, not with HasFlag, so a view draws only when the requested
            // layer exactly matches its own.
            return RenderLayerType == layerType;
        }
        #endregion
        #region Invalidate
        public void ForceInvalidate()
        {
            var root = GetRootParent() ?? this;
            lock (root._invalidatedLayersSync)
            {
                // Removes this view's layer from the root's pending set, so the next Invalidate
                // schedules a fresh notification even while one is waiting.
                root._invalidatedLayers &= ~RenderLayerType;
            }
            Invalidate();
        }
        
        private View GetRootParent()
        {
            var parent = Parent;
            // Stops at the topmost ancestor; returns null when the view has no parent, and callers
            // then use the view itself.
            while (parent?.Parent != null)
            {
                parent = parent.Parent;
            }
            return parent;
        }
        
        public void Invalidate(RenderLayerType? forceRenderLayerType = default)
        {
            // A view without a parent raises nothing, and since a root has no parent it cannot
            // invalidate itself directly; only its descendants can.
            if (!IsAttached)
            {
                return;
            }
            var rootParent = GetRootParent() ?? this;
            // The returned task is not awaited, so the call returns at once while the root waits
            // out the delay.
            rootParent.InvalidateInternal(forceRenderLayerType ?? RenderLayerType);
        }

        private async Task InvalidateInternal(RenderLayerType layerType)
        {
            lock (_invalidatedLayersSync)
            {
                // A layer that is already waiting is skipped, so several requests within the delay
                // give one notification for each layer.
                if (_invalidatedLayers.HasFlag(layerType))
                {
                    return;
                }

                _invalidatedLayers |= layerType;
            }

            await Task.Delay(InvalidateThrottleTimeout).ConfigureAwait(false);

            try
            {
                OnInvalidated(layerType);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Invalidated handler failed");
            }
            finally
            {
                lock (_invalidatedLayersSync)
                {
                    // Cleared in finally, so a failing handler does not block later notifications
                    // for this layer.
                    _invalidatedLayers &= ~layerType;
                }
            }
        }

        protected virtual void OnInvalidated(RenderLayerType layerType)
        {
            Invalidated?.Invoke(layerType);
        }
        #endregion
        #region Disposable


        private readonly Lazy<CompositeDisposable> _disposables = new ();
        protected CompositeDisposable Disposables => _disposables.Value;

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The disposables are disposed only if Disposables was ever accessed; otherwise
                // nothing is created just to be disposed.
                if (_disposables.IsValueCreated)
                    _disposables.Value.Dispose();
            }
        }

        public virtual void Dispose()
        {
            Dispose(disposing: true);
        }
        #endregion
    }
}
