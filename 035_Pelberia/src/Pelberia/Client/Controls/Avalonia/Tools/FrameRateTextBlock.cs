/*
 * Counts frames through OnFrameRequest and, on a one-second System.Timers timer, moves the count
 * into _frameRate while resetting the counter. _frameRate therefore holds the number of frames
 * counted in the last full interval.
 */
using Avalonia.Controls;
using System;
using System.Timers;
using System.Diagnostics;
using System.Threading;

namespace Pelberia.Client.Controls.Avalonia.Tools;

public class FrameRateTextBlock : TextBlock, IDisposable
{
    protected Stopwatch _watch = new();
    private static readonly double Interval = 1000.0;
    private System.Timers.Timer _timer = new(Interval);

    private int _frameCounter;
    private int _frameRate;

    public FrameRateTextBlock()
    {
        _timer.Elapsed += (s, args) =>
        {
            // The count is taken and reset in one atomic step, so no frame is lost between them.
            Interlocked.Exchange(ref _frameRate, Interlocked.Exchange(ref _frameCounter, 0));
        };
        // The timer starts at construction and runs until Dispose.
        _timer.Start();
    }

    private void OnFrameRequest(object? sender, EventArgs args)
    {
        Interlocked.Increment(ref _frameCounter);
    }

    public void Dispose()
    {
        _timer?.Dispose();
    }
}
