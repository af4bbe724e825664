/*
 * Builds Polly async policies that handle every exception type, wait a fixed five seconds between
 * attempts and pass each failure to the onError callback. RetryForever runs a cancellable delegate
 * under the unbounded variant until it succeeds or is cancelled.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Polly;

namespace Pelberia.VideoExpress.Services.Extensions
{
    public static class AsyncRetryPolicies
    {
        private static readonly TimeSpan RetryInterval = TimeSpan.FromSeconds(5);
        private static readonly int RetryCount = 3;

        public static AsyncPolicy RetryPolicy(Action<Exception> onError)
        {
            return Policy
                .Handle<Exception>()
                .WaitAndRetryAsync(RetryCount, _ => RetryInterval, (ex, _, _, _) => onError(ex));
        }

        public static AsyncPolicy RetryForeverPolicy(Action<Exception> onError)
        {
            return Policy
                .Handle<Exception>()
                .WaitAndRetryForeverAsync(_ => RetryInterval, (Exception ex, int _, TimeSpan _) => onError(ex));
        }

        public static Task<T> RetryForever<T>(Func<CancellationToken, Task<T>> func, Action<Exception> onError, CancellationToken cancellationToken)
        {
            AsyncPolicy retryPolicyWithToken = RetryForeverPolicy(onError);
            return retryPolicyWithToken.ExecuteAsync(func, cancellationToken);
        }
    }
}
