/*
 * Awaits a task with optional start, success and completion callbacks, passing its result or
 * exception through unchanged.
 */
using System;
using System.Threading.Tasks;

namespace TelvaRia.Data.Extensions
{
    public static class TasksExtensions
    {
        public static async Task<T> MonitorProgress<T>(this Task<T> task, Action onStarted, Action onCompleted = null, Action onSuccessfulFinish = null)
        {
            try
            {
                // The task is already created, and may already be running, before onStarted fires.
                onStarted?.Invoke();

                var result = await task;

                onSuccessfulFinish?.Invoke();

                return result;
            }
            finally
            {
                // Runs on success, failure or cancellation, after onSuccessfulFinish when that
                // runs; the task's exception still propagates afterwards.
                onCompleted?.Invoke();
            }
        }

        public static async Task MonitorProgress(this Task task, Action onStarted, Action onCompleted = null, Action onSuccessfulFinish = null)
        {
            try
            {
                onStarted?.Invoke();
                await task;
                onSuccessfulFinish?.Invoke();
            }
            finally
            {
                onCompleted?.Invoke();
            }
        }
    }
}
