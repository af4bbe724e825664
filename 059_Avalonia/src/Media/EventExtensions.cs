/*
 * Converts change and invalidation events of brushes, dash styles, images, geometry, transforms
 * and pens into observables. Each Events overload wraps its argument in an adapter. Most adapters
 * derive from RxAvaloniaObjectEvents and pass the same object to its constructor, while the
 * IMutableTransform adapter has no base class. Each observable attaches its handler when
 * subscribed, detaches it when the subscription is disposed, and forwards only the EventArgs.
 */
using System;
using System.Reactive.Linq;
using Avalonia.Media;
#pragma warning disable 1591

namespace Avalonia.Media
{
    public static class EventExtensions
    {
        public static RxBrushEvents Events(this Brush item) => new RxBrushEvents(item);
        
        public static RxDashStyleEvents Events(this DashStyle item) => new RxDashStyleEvents(item);
        
        public static RxDrawingImageEvents Events(this DrawingImage item) => new RxDrawingImageEvents(item);
        
        public static RxExperimentalAcrylicMaterialEvents Events(this ExperimentalAcrylicMaterial item) => new RxExperimentalAcrylicMaterialEvents(item);
        
        public static RxGeometryEvents Events(this Geometry item) => new RxGeometryEvents(item);
        
        /// <summary>
        /// Transform has its own overload. An expression typed as Transform binds to that one,
        /// while an expression typed only as IMutableTransform gets this adapter, which lacks the
        /// base-class members.
        /// </summary>
        public static RxIMutableTransformEvents Events(this IMutableTransform item) => new RxIMutableTransformEvents(item);
        
        public static RxPenEvents Events(this Pen item) => new RxPenEvents(item);
        
        public static RxTransformEvents Events(this Transform item) => new RxTransformEvents(item);
    }
    
    /// <summary>
    /// Declares no observables itself; everything it exposes comes from the base adapter.
    /// </summary>
    public class RxBrushEvents : RxAvaloniaObjectEvents
    {
        private readonly Brush _data;

        public RxBrushEvents(Brush data) : base(data)
        {
            _data = data;
        }
        
    }
    
    /// <summary>
    /// Like RxBrushEvents, this adapter declares no observables of its own.
    /// </summary>
    public class RxDashStyleEvents : RxAvaloniaObjectEvents
    {
        private readonly DashStyle _data;

        public RxDashStyleEvents(DashStyle data) : base(data)
        {
            _data = data;
        }
        
    }
    
    public class RxDrawingImageEvents : RxAvaloniaObjectEvents
    {
        private readonly DrawingImage _data;

        public RxDrawingImageEvents(DrawingImage data) : base(data)
        {
            _data = data;
        }
        
        /// <summary>
        /// Invalidated is hooked only while subscribed. Each raise yields one EventArgs value, with
        /// the sender dropped.
        /// </summary>
        public IObservable<EventArgs> Invalidated => Observable.FromEvent<EventHandler, EventArgs>(
            eventHandler => (sender, e) => eventHandler(e),
            x => _data.Invalidated += x,
            x => _data.Invalidated -= x);
    }
    
    public class RxExperimentalAcrylicMaterialEvents : RxAvaloniaObjectEvents
    {
        private readonly ExperimentalAcrylicMaterial _data;

        public RxExperimentalAcrylicMaterialEvents(ExperimentalAcrylicMaterial data) : base(data)
        {
            _data = data;
        }
        
        /// <summary>
        /// This follows the same pattern as DrawingImage's Invalidated: the handler is added on
        /// subscribe and removed on disposal.
        /// </summary>
        public IObservable<EventArgs> Invalidated => Observable.FromEvent<EventHandler, EventArgs>(
            eventHandler => (sender, e) => eventHandler(e),
            x => _data.Invalidated += x,
            x => _data.Invalidated -= x);
    }
    
    public class RxGeometryEvents : RxAvaloniaObjectEvents
    {
        private readonly Geometry _data;

        public RxGeometryEvents(Geometry data) : base(data)
        {
            _data = data;
        }
        
        /// <summary>
        /// The notification carries only the EventArgs, so any new state has to be read from the
        /// Geometry itself.
        /// </summary>
        public IObservable<EventArgs> Changed => Observable.FromEvent<EventHandler, EventArgs>(
            eventHandler => (sender, e) => eventHandler(e),
            x => _data.Changed += x,
            x => _data.Changed -= x);
    }
    
    public class RxIMutableTransformEvents
    {
        private readonly IMutableTransform _data;

        public RxIMutableTransformEvents(IMutableTransform data)
        {
            _data = data;
        }
        
        /// <summary>
        /// Hooks the interface's Changed event, so it works for any IMutableTransform
        /// implementation, not only Transform.
        /// </summary>
        public IObservable<EventArgs> Changed => Observable.FromEvent<EventHandler, EventArgs>(
            eventHandler => (sender, e) => eventHandler(e),
            x => _data.Changed += x,
            x => _data.Changed -= x);
    }
    
    /// <summary>
    /// Declares no observables of its own and only inherits the base adapter's members.
    /// </summary>
    public class RxPenEvents : RxAvaloniaObjectEvents
    {
        private readonly Pen _data;

        public RxPenEvents(Pen data) : base(data)
        {
            _data = data;
        }
        
    }

    public class RxTransformEvents : RxAvaloniaObjectEvents
    {
        private readonly Transform _data;

        public RxTransformEvents(Transform data) : base(data)
        {
            _data = data;
        }
        
        /// <summary>
        /// Unlike the IMutableTransform adapter, this one carries the inherited base members
        /// alongside Changed.
        /// </summary>
        public IObservable<EventArgs> Changed => Observable.FromEvent<EventHandler, EventArgs>(
            eventHandler => (sender, e) => eventHandler(e),
            x => _data.Changed += x,
            x => _data.Changed -= x);
    }
}
