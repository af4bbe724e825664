/*
 * Task helpers for falling back to a default value on failure, swallowing cancellation, timing
 * out, and fire-and-forget. Forget sends unfinished or faulted tasks through ForgetAwaited, whose
 * custom awaiter never rethrows; instead it hands the exception to the caller's callback, or logs
 * a warning when there is none, and then raises the static ForgottenTaskException event.
 */
using System.Runtime.CompilerServices;
using Serilog;

namespace System.Threading.Tasks;

public static class SynergyTaskExtensions
{
    public static event EventHandler<UnobservedTaskExceptionEventArgs>? ForgottenTaskException;

    public static async Task<TResult> DefaultsTo<TResult>(this Task<TResult> source, TResult defaultValue)
    {
        var result = defaultValue;
        // Every exception, cancellation included, is swallowed and defaultValue returned, so no
        // failure reaches the caller.
        try
        {
            result = await source;
        }
        catch (TaskCanceledException)
        {
            // Intentionally left blank.
        }
        catch (Exception)
        {
            // Intentionally left blank.
        }

        return result;
    }

    public static async Task<IEnumerable<TResult>> DefaultsToEmptyIfNull<TResult>(this Task<IEnumerable<TResult>?> source)
    {
        var empty = Enumerable.Empty<TResult>();
        // One empty sequence covers two cases: a failed source task and a task that completed with
        // null.
        var result = await source.DefaultsTo(empty);
        return result ?? empty;
    }

    public static async Task<List<TResult>> ToList<TResult>(this Task<IEnumerable<TResult>> source) =>
        (await source).ToList();

    /// <summary>
    /// If the token is already cancelled the returned task is cancelled without running; otherwise
    /// it holds a thread-pool thread waiting on the handle and then completes normally.
    /// </summary>
    public static Task ToTask(this CancellationToken cancellation) =>
        Task.Run(() => cancellation.WaitHandle.WaitOne(), cancellation);

    public static async Task SilentCancel(this Task source)
    {
        try
        {
            await source;
        }
        catch (TaskCanceledException)
        {
            // Intentionally left blank.
        }
    }

    /// <summary>
    /// Fires off a task, and ignores any errors that may occur.
    /// </summary>
    /// <param name="task">The task to fire off and forget</param>
    /// <param name="error">An optional action invoked if the task fails.</param>
    public static void Forget(this Task task, Action<Exception>? error = null)
    {
        // A task that already finished successfully or was cancelled is skipped; the task returned
        // by ForgetAwaited is not awaited.
        if (!task.IsCompleted || task.IsFaulted)
        {
            ForgetAwaited(task, error);
        }
    }

    public static async Task TimeoutAfter(this Task task, int millisecondsTimeout)
    {
        // The delay is not cancelled when the task wins; awaiting the finished task rethrows its
        // exception, if any.
        if (task == await Task.WhenAny(task, Task.Delay(millisecondsTimeout)))
        {
            await task;
        }
        else
        {
            throw new TimeoutException();
        }
    }

    // ReSharper disable once MethodTooLong
    internal static async Task ForgetAwaited(Task task, Action<Exception>? error)
    {
        await new NoThrowAwaiter(task, error);
    }

    private readonly struct NoThrowAwaiter : ICriticalNotifyCompletion
    {
        private readonly Task _task;
        private readonly Action<Exception>? _error;

        public NoThrowAwaiter(Task task, Action<Exception>? error)
        {
            _task = task;
            _error = error;
        }

        public NoThrowAwaiter GetAwaiter() => this;

        public bool IsCompleted => _task.IsCompleted;

        // ReSharper disable once MemberCanBePrivate.Global
        public void GetResult()
        {
            // Returning without throwing is what keeps the awaiting method from faulting; a
            // cancelled task also passes here silently.
            if (!_task.IsFaulted || _task.Exception == null)
            {
                return;
            }

            //task faulted - invoke the source's error callback first
            _error?.Invoke(_task.Exception);

            //if no handler is passed in, ensure the exception is logged
            if (_error == null)
            {
                Log.Warning(_task.Exception, "An unobserved exception was thrown in a fire-and-forget task");
            }

            ForgottenTaskException?.Invoke(null, new UnobservedTaskExceptionEventArgs(_task.Exception));
        }

        public void OnCompleted(Action continuation) => _task.GetAwaiter().OnCompleted(continuation);

        public void UnsafeOnCompleted(Action continuation) => _task.GetAwaiter().UnsafeOnCompleted(continuation);
    }
}
