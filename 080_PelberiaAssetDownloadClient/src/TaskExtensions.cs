using System;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Asset.DownloadClient
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Swallows any failure, not only cancellation, once the token is cancelled.
        /// </summary>
        public static async Task IgnoreIfCancelled(this Task task, CancellationToken cancellationToken)
        {
            try
            {
                await task;
            }
            catch
            {
                if (!cancellationToken.IsCancellationRequested)
                    throw;
            }
        }

        public static Task<T> IgnoreIfCancelled<T>(this Task<T> task, CancellationToken cancellationToken)
        {
            // The continuation runs whatever the outcome, so a successful task passes its result
            // through. If the token is not cancelled, task.Result rethrows the fault wrapped in
            // AggregateException.
            return task.ContinueWith(ignored =>
            {
                if (!task.IsCompletedSuccessfully && cancellationToken.IsCancellationRequested)
                    return default(T);
                
                return task.Result;
            }, TaskContinuationOptions.None);
        }
    }

}
