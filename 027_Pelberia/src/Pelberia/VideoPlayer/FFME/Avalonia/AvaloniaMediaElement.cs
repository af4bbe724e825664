/*
 * Avalonia control that shows decoded video frames. It owns a MediaEngine and one writable bitmap,
 * and UpdateFrame schedules a redraw on the UI thread. Render draws the bitmap through one of two
 * paths chosen by UseCustomDrawOperation: a direct DrawingContext call or a custom draw operation.
 * Both paths fit the bitmap into the control with its aspect ratio kept, count drawn frames for an
 * FPS figure traced every three seconds, and raise VideoLayoutChanged when the drawn rectangle
 * changes. The frame counter and last rectangle are shared under _frameLock.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Avalonia.Rendering.SceneGraph;
using Avalonia.Threading;
using Pelberia.VideoPlayer.FFME.Avalonia.Platform;
using Pelberia.VideoPlayer.FFME.Shared;
using System;
using System.Diagnostics;

namespace Pelberia.VideoPlayer.FFME.Avalonia;

public class AvaloniaMediaElement : Control, IMediaControl
{
    /// <summary>
    /// Frames drawn since _fps_startTime; each render path increments it and UpdateFrame resets it
    /// after computing the rate.
    /// </summary>
    int _fps_frames;
    /// <summary>
    /// Last rectangle the video was drawn into; it starts empty, so the first render into a
    /// non-empty rectangle raises VideoLayoutChanged.
    /// </summary>
    Rect _previousRect = new Rect();
    readonly object _frameLock = new object();

    DateTime _fps_startTime = DateTime.UtcNow;
    /// <summary>
    /// Window over which the FPS figure is averaged.
    /// </summary>
    TimeSpan _fps_interval = TimeSpan.FromSeconds(3);

    public static readonly DirectProperty<AvaloniaMediaElement, bool> UseCustomDrawOperationProperty = AvaloniaProperty.RegisterDirect<AvaloniaMediaElement, bool>(
        nameof(UseCustomDrawOperation),
        o => o.UseCustomDrawOperation,
        (o, v) => o.UseCustomDrawOperation = v);

    bool _useCustomDrawOperation;

    public bool UseCustomDrawOperation
    {
        get => _useCustomDrawOperation;
        set
        {
            // SetAndRaise returns false when the value is unchanged, so the render delegate is
            // swapped only on a real change.
            if (SetAndRaise(UseCustomDrawOperationProperty, ref _useCustomDrawOperation, value))
            {
                // The render path follows the assigned value.
                if (value)
                {
                    // This path only records an operation; the drawing itself happens later, when
                    // Avalonia renders CustomRenderOp.
                    this._renderVideo = (context, bitmap, mode) =>
                    {
                        context.Custom(new CustomRenderOp(this, bitmap, mode));
                    };
                }
                else
                {
                    this._renderVideo = RenderVideoStandard;
                }
            }
        }
    }
    public object Control => this;

    public bool HasAudio => false;

    public bool LowPriorityRendering
    {
        get => false;
        set { }
    }

    double _fps;

    Action<DrawingContext, VideoWritableBitmap, BitmapInterpolationMode> _renderVideo;

    internal VideoWritableBitmap Bitmap { get; private set; }
    public MediaEngine MediaCore { get; private set; }

    static AvaloniaMediaElement()
    {
        // Runs once before the first element is constructed, so the engine has its platform before
        // any MediaEngine is built here.
        MediaEngine.Initialize(new AvaloniaPlatform());
    }

    public AvaloniaMediaElement()
    {
        this.MediaCore = new MediaEngine(this, new AvaloniaMediaConnector());

        this.Cursor = new Cursor(StandardCursorType.Cross);
        this.Bitmap = new VideoWritableBitmap(1000, 1000, global::Avalonia.Platform.PixelFormat.Bgra8888);

        // Must be set before UseCustomDrawOperation, because assigning false to the already false
        // field changes nothing and would leave the delegate null.
        this._renderVideo = RenderVideoStandard;

        this.UseCustomDrawOperation = AvaloniaPlatformOptions.UseCustomDrawOperationRendering == true;
    }

    /// <summary>
    /// The FPS argument is unused; the rate is measured from frames actually drawn. Example: 90
    /// frames counted over 3.2 seconds gives 28.125.
    /// </summary>
    public void UpdateFrame(double FPS)
    {
        Dispatcher.UIThread.Post(() =>
        {
            try
            {
                DateTime now = DateTime.UtcNow;
                if (now - _fps_startTime > _fps_interval)
                {
                    lock (_frameLock)
                    {
                        this._fps = this._fps_frames / (now - _fps_startTime).TotalSeconds;
                        this._fps_frames = 0;
                    }
                    Trace.WriteLine($"{nameof(AvaloniaVideoRenderer)}: FPS: {this._fps}");
                    this._fps_startTime = now;
                }
                // Only requests a redraw; the frame is drawn later in Render.
                InvalidateVisual();
            }
            catch (Exception err)
            {
                Trace.WriteLine("Error in InvalidateVisual()" + err.Message);
            }
        });
    }

    /// <summary>
    /// Unlike the connector's Dispatch, this always queues the action, even when called on the UI
    /// thread.
    /// </summary>
    public void Dispatch(Action action) => Dispatcher.UIThread.InvokeAsync(action);

    public void Run(Action action) => Dispatcher.UIThread.InvokeAsync(action);

    public void Hide()
    {
    }

    public void Show()
    {
    }

    public event Action<double, double, double, double> VideoLayoutChanged;

    public override void Render(DrawingContext context)
    {
        base.Render(context);
        this._renderVideo.Invoke(context, this.Bitmap, RenderOptions.GetBitmapInterpolationMode(this));
    }

    /// <summary>
    /// Scales the bitmap to fit the control and centres it. Example: a 1920x1080 bitmap in an
    /// 800x600 control gives scale min(0.4167, 0.5556) = 0.4167, size 800x450, placed at (0, 75).
    /// With a zero-width or zero-height bitmap, the whole control area is returned.
    /// </summary>
    private Rect GetRenderBounds(VideoWritableBitmap bitmap)
    {
        double bitmapWidth = bitmap.PixelWidth;
        double bitmapHeight = bitmap.PixelHeight;
        Rect viewPort = new Rect(0, 0, this.Bounds.Width, this.Bounds.Height);

        if (bitmapHeight > 0 && bitmapWidth > 0)
        {
            double scale = Math.Min(viewPort.Width / bitmapWidth, viewPort.Height / bitmapHeight);
            var size = new Size(Math.Round(bitmapWidth * scale), Math.Round(bitmapHeight * scale));
            Rect videoRect = new Rect(new Point(), size);
            return viewPort.CenterRect(videoRect);
        }

        return viewPort;
    }

    /// <summary>
    /// Bounds are recomputed on each access. Equals returns false for every other operation, so no
    /// two operations compare equal. HitTest returning false means no point is reported as hitting
    /// it.
    /// </summary>
    struct CustomRenderOp : ICustomDrawOperation
    {
        AvaloniaMediaElement _element;
        VideoWritableBitmap _videoWritableBitmap;
        BitmapInterpolationMode _mode;
        public Rect Bounds => _element.GetRenderBounds(_videoWritableBitmap);

        public CustomRenderOp(AvaloniaMediaElement element, VideoWritableBitmap videoWritableBitmap, BitmapInterpolationMode mode) =>
            (_element, _videoWritableBitmap, _mode) = (element, videoWritableBitmap, mode);

        public void Dispose()
        {
            // No-op
        }

        public bool Equals(ICustomDrawOperation other) => false;
        public bool HitTest(Point p) => false;

        public void Render(ImmediateDrawingContext context)
        {
            _element.RenderVideoCustom(context, _videoWritableBitmap);
        }
    }

    private void RenderVideoCustom(ImmediateDrawingContext context, VideoWritableBitmap bitmap)
    {
        Rect bounds = GetRenderBounds(bitmap);
        this.Bitmap?.Render(context, bounds);

        // The lock pairs with UpdateFrame, which reads and resets the same counter.
        lock (_frameLock)
        {
            if (this._previousRect != bounds)
            {
                this._previousRect = bounds;
                // Handlers are invoked later through the UI dispatcher, not inside the draw call.
                NotifyVideoLayoutChanged(bounds.X, bounds.Y, bounds.Width, bounds.Height);
            }

            this._fps_frames++;
        }
    }

    /// <summary>
    /// Same steps as RenderVideoCustom, but drawn through the retained DrawingContext passed to
    /// Render.
    /// </summary>
    private void RenderVideoStandard(DrawingContext context, VideoWritableBitmap bitmap, BitmapInterpolationMode mode)
    {
        Rect bounds = GetRenderBounds(bitmap);
        this.Bitmap?.Render(context, bounds);

        lock (_frameLock)
        {
            if (this._previousRect != bounds)
            {
                this._previousRect = bounds;
                NotifyVideoLayoutChanged(bounds.X, bounds.Y, bounds.Width, bounds.Height);
            }

            this._fps_frames++;
        }
    }

    private void NotifyVideoLayoutChanged(double x, double y, double width, double height)
    {
        // Skips dispatching when no handler is attached; the null check is repeated inside the
        // action because handlers can be removed before the queued call runs.
        if (this.VideoLayoutChanged != null)
        {
            Dispatcher.UIThread.InvokeAsync(() =>
            {
                this.VideoLayoutChanged?.Invoke(x, y, width, height);
            });
        }
    }

    public void Dispose()
    {
    }
}
