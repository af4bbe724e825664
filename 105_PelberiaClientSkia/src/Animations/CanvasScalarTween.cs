/*
 * Moves one float toward a target by a fixed step per frame. It calls the invalidate callback
 * after each frame, and the progress callback whenever the value actually moves. SetTarget cancels
 * any running loop through its token source and starts a new background loop, while SnapTo jumps
 * straight to a value and cancels the loop. The loop and its callers read and write the value and
 * target under one lock, so they interleave one frame at a time.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Client.Skia.Animations
{
    public sealed class CanvasScalarTween : IDisposable
    {
        private const float TargetTolerance = 0.001f;
        private const float ValueTolerance = 0.0001f;
        private const float CompletionTolerance = 0.01f;

        private readonly Action _invalidateVisual;
        private readonly Action<float> _onProgressChanged;
        private readonly float _step;
        private readonly int _frameDelayMilliseconds;
        private readonly object _sync = new object();

        private float _value;
        private float _target;
        private CancellationTokenSource _animationCts;

        public CanvasScalarTween(Action invalidateVisual, Action<float> onProgressChanged = null, float step = 0.15f, int frameDelayMilliseconds = 12)
        {
            _invalidateVisual = invalidateVisual;
            _onProgressChanged = onProgressChanged;
            _step = step;
            _frameDelayMilliseconds = frameDelayMilliseconds;
        }

        public float Value => _value;

        public void SnapTo(float value)
        {
            lock (_sync)
            {
                _target = value;
                SetValue(value);
                _animationCts?.Cancel();
            }
        }

        public void SetTarget(float target)
        {
            lock (_sync)
            {
                // Skips the restart when both the pending target and the current value already sit
                // within TargetTolerance of the new target.
                if (FrameworkExtensions.NearEqualTo(_target, target, TargetTolerance)
                    && FrameworkExtensions.NearEqualTo(_value, target, TargetTolerance))
                {
                    return;
                }

                _target = target;
                // Cancelling the previous token first leaves only the newest loop stepping; the
                // old loop exits at its next token check or during its delay.
                _animationCts?.Cancel();
                _animationCts = new CancellationTokenSource();
                _ = RunAnimationAsync(_animationCts.Token);
            }
        }

        public void Dispose()
        {
            _animationCts?.Cancel();
            _animationCts?.Dispose();
        }

        private async Task RunAnimationAsync(CancellationToken token)
        {
            try
            {
                while (!token.IsCancellationRequested)
                {
                    lock (_sync)
                    {
                        // Checked again inside the lock, because SnapTo or SetTarget may have
                        // cancelled this token while the loop waited for the lock.
                        if (token.IsCancellationRequested)
                        {
                            return;
                        }

                        var delta = _target - _value;

                        // Within CompletionTolerance the value snaps onto the target and the loop
                        // ends. For example, target 1 and value 0.995 give a delta of 0.005, which
                        // finishes the loop.
                        if (FrameworkExtensions.NearEqualTo(delta, 0f, CompletionTolerance))
                        {
                            SetValue(_target);
                            _invalidateVisual();
                            return;
                        }

                        // Moves by at most _step toward the target. With step 0.15, value 0.2 and
                        // target 1, the next value is 0.35; the final step shrinks to the
                        // remaining distance.
                        var next = _value + Math.Sign(delta) * Math.Min(_step, Math.Abs(delta));
                        SetValue(next);
                        _invalidateVisual();
                    }

                    // The delay observes the token, so a cancel during the wait throws
                    // OperationCanceledException, which the catch below swallows.
                    await Task.Delay(_frameDelayMilliseconds, token).ConfigureAwait(false);
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        private void SetValue(float value)
        {
            // Changes smaller than ValueTolerance are dropped, so the progress callback fires only
            // on a real move.
            if (FrameworkExtensions.NearEqualTo(_value, value, ValueTolerance))
            {
                return;
            }

            _value = value;
            _onProgressChanged?.Invoke(value);
        }
    }
}
