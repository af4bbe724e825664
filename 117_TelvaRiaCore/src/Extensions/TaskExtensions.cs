using System;
using System.Threading;
using System.Threading.Tasks;

namespace TelvaRia.Core.Extensions;

public static class TaskExtensions
{
    /// <summary>
    /// Runs a task without waiting for it to finish
    /// </summary>
    public static void Forget(this Task task)
    {
    }

    /// <summary>
    /// Silently cancel the task if it is canceled due to the cancellation token source
    /// </summary>
    /// <param name="task"> function result task</param>
    /// <param name="cts">cancellation source instance</param>
    public static async Task SilentCancel(this Task task, CancellationTokenSource cts)
    {
        cts.Cancel();
        try
        {
            await task;
        }
        // cancellation source can reset after getting first cancellation. hence, we check if the token is already canceled
        // that is used to prevent a issue when program will keep waiting for a task unnecessarily
        catch (OperationCanceledException) when (cts.IsCancellationRequested)
        {
        }
    }
}
