using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Pelberia.Asset.UploadService.Client.Internal;

/// <summary>
/// Measures the upload speed: bytes sent within the last tracking interval and bytes sent since
/// the session started, both in Mbps, reported every update interval while started.
/// </summary>
internal sealed class UploadSpeedTracker : IDisposable
{
    private readonly TimeSpan _trackingInterval;
    private readonly TimeSpan _updateInterval;
    private readonly Action<double, double> _callback;
    private readonly Queue<(TimeSpan At, long Bytes)> _samples = new Queue<(TimeSpan At, long Bytes)>();
    private readonly Stopwatch _clock = Stopwatch.StartNew();
    private readonly object _lock = new object();
    private Timer? _timer;
    private TimeSpan _sessionTime;
    private TimeSpan? _startedAt;
    private long _sessionBytes;

    public UploadSpeedTracker(TimeSpan trackingInterval, TimeSpan updateInterval, Action<double, double> callback)
    {
        _trackingInterval = trackingInterval;
        _updateInterval = updateInterval;
        _callback = callback;
    }

    public void Start()
    {
        lock (_lock)
        {
            if (_startedAt != null)
                return;
            _startedAt = _clock.Elapsed;
            _timer = new Timer(_ => Update(), null, _updateInterval, _updateInterval);
        }
    }

    public void Stop()
    {
        lock (_lock)
        {
            if (_startedAt == null)
                return;
            _sessionTime += _clock.Elapsed - _startedAt.Value;
            _startedAt = null;
            _timer?.Dispose();
            _timer = null;
            _samples.Clear();
        }
        _callback(0, SessionSpeed());
    }

    public void Add(long bytes)
    {
        lock (_lock)
        {
            _samples.Enqueue((_clock.Elapsed, bytes));
            _sessionBytes += bytes;
        }
    }

    private void Update()
    {
        double speed;
        lock (_lock)
        {
            if (_startedAt == null)
                return;
            var now = _clock.Elapsed;
            while (_samples.Count > 0 && now - _samples.Peek().At > _trackingInterval)
                _samples.Dequeue();
            var window = Math.Min(_trackingInterval.TotalSeconds, (now - _startedAt.Value).TotalSeconds);
            var bytes = 0L;
            foreach (var sample in _samples)
                bytes += sample.Bytes;
            speed = window > 0 ? ToMbps(bytes, window) : 0;
        }
        _callback(speed, SessionSpeed());
    }

    private double SessionSpeed()
    {
        lock (_lock)
        {
            var time = _sessionTime + (_startedAt == null ? TimeSpan.Zero : _clock.Elapsed - _startedAt.Value);
            return time.TotalSeconds > 0 ? ToMbps(_sessionBytes, time.TotalSeconds) : 0;
        }
    }

    private static double ToMbps(long bytes, double seconds) => bytes * 8 / seconds / 1_000_000;

    public void Dispose()
    {
        lock (_lock)
        {
            _timer?.Dispose();
            _timer = null;
            _startedAt = null;
        }
    }
}
