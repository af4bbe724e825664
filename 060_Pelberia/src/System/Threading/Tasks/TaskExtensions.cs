using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace System.Threading.Tasks;

public static class TaskExtensions
{
    public static async Task<TResult> DefaultsTo<TResult>(this Task<TResult> source, TResult defaultValue)
    {
        var toReturn = defaultValue;

        try
        {
            toReturn = await source;
        }
        catch (TaskCanceledException) { }
        catch (Exception) { }

        return toReturn;
    }

    public static async Task<IEnumerable<TResult>> DefaultsToEmptyIfNull<TResult>(this Task<IEnumerable<TResult>> source)
    {
        var empty = Enumerable.Empty<TResult>();
        var results = await source.DefaultsTo(empty);
        // The source may complete with null rather than fail, which the fallback alone would not
        // cover.
        return results ?? empty;
    }

    public static async Task<List<TResult>> ToList<TResult>(this Task<IEnumerable<TResult>> source)
    {
        return (await source).ToList();
    }

    public static Task ToTask(this CancellationToken cancellation)
    {
        // The Task.Run is cancelled by the same token, so the returned task ends as cancelled once
        // the signal fires, and it holds a pool thread blocked on the wait handle until then.
        return Task.Run(() => cancellation.WaitHandle.WaitOne(), cancellation);
    }

    public static async Task SilentCancel(this Task source)
    {
        try
        {
            await source;
        }
        catch (TaskCanceledException) { }
    }

    /// <summary>
    /// Runs the task in a "fire and forget" manner, intentionally ignoring the task.
    /// </summary>
    /// <param name="task">The task.</param>
    /// <param name="error">On a fault, the error to call with the faulted exception.</param>
    public static void Forget(this Task task, Action<Exception> error = null)
    {
        // Faulted tasks still go through NoThrow so their exception reaches the callback;
        // cancelled or successful completed tasks need nothing.
        if (task.IsCompleted && !task.IsFaulted)
            return;

        _ = NoThrow(task, error);
    }

    /// <summary>
    /// Start a task and timeout after a given number of milliseconds.
    ///
    /// If a task does not complete within a given timeout, an exception is thrown.
    /// This method does not cancel the task.
    ///
    /// May still succeed despite being cancelled. Always wrap with a try/catch block.
    /// </summary>
    /// <param name="task">Task that will be timed out after some seconds</param>
    /// <param name="millisecondsTimeout">The number of milliseconds to wait before timing out.</param>
    public static async Task TimeoutAfter(this Task task, int millisecondsTimeout)
    {
        var originalTask = task;
        // The delay is not cancelled when the task wins, so its timer stays alive until it
        // elapses. The timed-out task keeps running, and a later fault in it goes unobserved here.
        if (originalTask != await Task.WhenAny(originalTask, Task.Delay(millisecondsTimeout)))
        {
            throw new TimeoutException();
        }
        else
        {
            // Awaited again so a fault or cancellation of the finished task surfaces to the
            // caller.
            await originalTask;
        }
    }

    internal static async Task NoThrow(Task task, Action<Exception> error)
    {
        // Awaiting this awaiter instead of the task means GetResult never rethrows, so this method
        // never faults; a fault is only reported through the callback.
        await new NoThrowAwaiter(task, error);
    }

    /// <summary>
    /// Awaiter that suppresses any exceptions in the awaited task
    /// </summary>
    private readonly struct NoThrowAwaiter(Task task, Action<Exception> error) : ICriticalNotifyCompletion
    {
        private readonly Task _task = task;
        private readonly Action<Exception> _error = error;

        public NoThrowAwaiter GetAwaiter() => this;

        public bool IsCompleted => _task.IsCompleted;

        public void GetResult()
        {
            // The callback receives the AggregateException, not the inner exception.
            if (_task.IsFaulted && _task.Exception != null)
                _error?.Invoke(_task.Exception);
        }

        ///<summary>Schedules the continuation to run on the current default scheduler.</summary>
        public void OnCompleted(Action continuation) => _task.GetAwaiter().OnCompleted(continuation);

        /// <summary>Schedules the continuation to run on the current default scheduler.</summary>
        public void UnsafeOnCompleted(Action continuation) => _task.GetAwaiter().UnsafeOnCompleted(continuation);
    }
}
