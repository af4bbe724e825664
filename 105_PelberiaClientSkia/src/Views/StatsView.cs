/*
 * Measures rendering per layer and draws a small overlay of the figures. Invalidate counts frame
 * requests, and OnPaintCanvas counts painted frames and adds render time for its layer. A
 * one-second timer copies the counters to snapshots and resets them. DrawStats runs only when the
 * foreground layer paints and shows each layer's snapshot as FPS, dropped frames and average frame
 * time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using SkiaSharp;
using Pelberia.Client.Skia.Layout;

namespace Pelberia.Client.Skia.Views;

/// <summary>
/// Plain fields so Interlocked can take them by reference. The counters grow during the current
/// interval, and the snapshot fields hold the last finished interval, which is what gets drawn.
/// </summary>
internal class LayerStatsInfo(RenderLayerType type)
{
    public RenderLayerType Type { get; } = type;

    public int FramesCounter;
    public int FrameRequestsCounter;
    public double TotalRenderTime;

    public int FramesCounterSnapshot;
    public int FrameRequestsCounterSnapshot;
    public double TotalRenderTimeSnapshot;
}

public class StatsView
{
    /// <summary>
    /// A one-second interval, so a frame-count snapshot reads directly as frames per second.
    /// </summary>
    private const double Interval = 1000;

    private IDisposable _timer;

    /// <summary>
    /// Kept ordered by RenderLayerType through GetOrCreateLayerInfo, so the overlay lists layers in
    /// enum order.
    /// </summary>
    private readonly ConcurrentList<LayerStatsInfo> _statsLayers = [];

    private readonly SKPaint _backgroundPaint = new()
    {
        Color = new SKColor(0, 0, 0, 150)
    };

    private readonly SKPaint _foregroundPaint = new()
    {
        Color = SKColors.WhiteSmoke,
        TextSize = 9,
        IsAntialias = true
    };

    public StatsView()
    {
        // The callback holds only a weak reference, so the timer does not keep the view alive;
        // once the view is collected, the next tick disposes the subscription itself. The
        // SingleAssignmentDisposable is created first so the callback can reach its own
        // subscription.
        var weakSelf = new WeakReference<StatsView>(this);
        var subscription = new SingleAssignmentDisposable();
        _timer = subscription;
        subscription.Disposable = Observable.Timer(TimeSpan.Zero, TimeSpan.FromMilliseconds(Interval), TaskPoolScheduler.Default)
            .Subscribe(_ =>
            {
                if (!weakSelf.TryGetTarget(out StatsView self))
                {
                    subscription.Dispose();
                    return;
                }

                foreach (LayerStatsInfo info in self._statsLayers)
                {
                    // Each counter is copied to its snapshot and then zeroed, which starts the
                    // next interval.
                    Interlocked.Exchange(ref info.FramesCounterSnapshot, info.FramesCounter);
                    Interlocked.Exchange(ref info.FrameRequestsCounterSnapshot, info.FrameRequestsCounter);
                    Interlocked.Exchange(ref info.TotalRenderTimeSnapshot, info.TotalRenderTime);
                    Interlocked.Exchange(ref info.FramesCounter, 0);
                    Interlocked.Exchange(ref info.FrameRequestsCounter, 0);
                    Interlocked.Exchange(ref info.TotalRenderTime, 0);
                }
            });
    }

    public void OnPaintCanvas(SKCanvas canvas, SKImageInfo info, RenderLayerType layerType, double timeElapsed = 0)
    {
        LayerStatsInfo statsForThisLayer = GetOrCreateLayerInfo(layerType);

        // Counts a painted frame; Invalidate counts requested frames, and the overlay reports the
        // gap as dropped.
        Interlocked.Increment(ref statsForThisLayer.FramesCounter);
        // Sums the elapsed times callers pass in; the overlay divides the sum by the frame count
        // and labels it ms.
        Interlocked.Exchange(ref statsForThisLayer.TotalRenderTime, statsForThisLayer.TotalRenderTime + timeElapsed);

        DrawStats(canvas, info, layerType);
    }

    private void DrawStats(SKCanvas canvas, SKImageInfo info, RenderLayerType layerType)
    {
        // Every layer is counted, but only the foreground paint draws the overlay, which reports
        // all layers.
        if (layerType != RenderLayerType.Foreground)
        {
            return;
        }

        var offsetTop = 13;

        var layerNames = new List<string>();
        var fps = new List<int>();
        var dropped = new List<int>();
        var avgFrameTime = new List<string>();

        foreach (LayerStatsInfo statsInfo in _statsLayers)
        {
            // Example: a total of 250 over 60 frames shows "4ms"; no frames or no time shows "-".
            var avgTimeStr = statsInfo.FramesCounterSnapshot > 0 && statsInfo.TotalRenderTimeSnapshot > 0
                ? $"{Math.Truncate(statsInfo.TotalRenderTimeSnapshot / statsInfo.FramesCounterSnapshot)}ms"
                : "-";

            // Shows the first two characters of the layer's enum name.
            layerNames.Add(statsInfo.Type.ToString()[..2]);
            fps.Add(statsInfo.FramesCounterSnapshot);
            // Requests beyond painted frames count as dropped, clamped at zero: 65 requests and 60
            // frames give 5.
            dropped.Add(int.Max(0, statsInfo.FrameRequestsCounterSnapshot - statsInfo.FramesCounterSnapshot));
            avgFrameTime.Add(avgTimeStr);
        }

        var left = info.Width - 40 - 150;
        var top = info.Height - 20 - 10 - 52;
        var rect = new SKRect(left, top, info.Width - 40, info.Height - 20);

        canvas.DrawRect(rect, _backgroundPaint);
        canvas.DrawText("Layers: " + string.Join("/", layerNames), new SKPoint(left + 15, top + 5 + offsetTop), _foregroundPaint);
        offsetTop += 13;
        canvas.DrawText("FPS: " + string.Join("/", fps), new SKPoint(left + 15, top + 5 + offsetTop), _foregroundPaint);
        offsetTop += 13;
        canvas.DrawText("Dropped: " + string.Join("/", dropped), new SKPoint(left + 15, top + 5 + offsetTop), _foregroundPaint);
        offsetTop += 13;
        canvas.DrawText("Avg frame time: " + string.Join("/", avgFrameTime), new SKPoint(left + 15, top + 5 + offsetTop), _foregroundPaint);
    }

    private LayerStatsInfo GetOrCreateLayerInfo(RenderLayerType layerType)
    {
        LayerStatsInfo statsInfo = _statsLayers.FirstOrDefault(l => l.Type == layerType);

        if (statsInfo == null)
        {
            statsInfo = new LayerStatsInfo(layerType);
            // The insert position is the number of leading entries with a lower type, which keeps
            // the list ordered.
            var insertPos = _statsLayers.TakeWhile(l => l.Type < layerType).Count();
            _statsLayers.Insert(insertPos, statsInfo);
        }

        return statsInfo;
    }

    public void Invalidate(RenderLayerType renderLayerType)
    {
        // Creates the layer entry if needed, so a layer appears in the overlay once it is
        // invalidated, even before its first paint.
        Interlocked.Increment(ref GetOrCreateLayerInfo(renderLayerType).FrameRequestsCounter);
    }
}
