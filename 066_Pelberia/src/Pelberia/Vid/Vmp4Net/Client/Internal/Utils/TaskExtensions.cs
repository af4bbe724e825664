using System;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Vid.Vmp4Net.Client.Internal.Utils
{
    /// <summary>  
    /// Extension methods for <see cref="Task"/> and it's derivatives.  
    /// </summary>  
    public static class TaskExtensions
    {
        /// <summary>  
        /// Allow <see cref="Task"/> to be cancelled via a <see cref="CancellationToken"/>.  
        /// </summary>  
        /// <param name="this">The task to allow cancellation for.</param>  
        /// <param name="cancellationToken">The token which allows cancellation.</param>  
        /// <returns>The <see cref="Task"/> result.</returns>  
        public static Task WaitAsync(this Task @this, CancellationToken cancellationToken)
        {
            if (@this == null)
            {
                throw new ArgumentNullException(nameof(@this));
            }

            if (!cancellationToken.CanBeCanceled)
            {
                // CancellationTokens that are not cancelable always return the same task instance  
                return @this;
            }

            if (cancellationToken.IsCancellationRequested)
            {
                return Task.FromCanceled(cancellationToken);
            }

            // Cancelling abandons only the wait; the underlying task keeps running.
            return DoWaitAsync(@this, cancellationToken);
        }

        private static async Task DoWaitAsync(Task task, CancellationToken cancellationToken)
        {
            // Disposing the source unregisters from the token, so a long-lived token no longer
            // references the completion source.
            using (CancellationTokenTaskSource<object?> cancelTaskSource = new CancellationTokenTaskSource<object?>(cancellationToken))
            {
                // The outer await yields whichever task finished first. The inner await rethrows
                // that task's exception, or TaskCanceledException when the token won.
                await (await Task.WhenAny(task, cancelTaskSource.Task).ConfigureAwait(false)).ConfigureAwait(false);
            }
        }

        /// <summary>Represents a <see cref="Task{T}"/> that completes when a <see cref="CancellationToken"/> is cancelled.</summary>
        /// <typeparam name="T">Specifies the type to use for the type parameter of the <see cref="Task{T}"/> instance.</typeparam>
        public sealed class CancellationTokenTaskSource<T> : IDisposable
        {
            /// <summary>
            /// The cancellation token registration, which should be disposed when the source is disposed.
            /// </summary>
            private readonly IDisposable? _registration;

            /// <summary>Initializes the <see cref="CancellationTokenTaskSource{T}"/>.</summary>
            /// <param name="cancellationToken">The cancellation token to represent.</param>
            public CancellationTokenTaskSource(CancellationToken cancellationToken)
            {
                // If the token got cancelled before we were called, just return a cancelled task.
                if (cancellationToken.IsCancellationRequested)
                {
                    // No registration is made on this path, so _registration stays null and
                    // Dispose does nothing.
                    Task = System.Threading.Tasks.Task.FromCanceled<T>(cancellationToken);
                    return;
                }

                // Create the task.
                TaskCompletionSource<T> tcs = new TaskCompletionSource<T>();
                // Runs on the thread that cancels the token. The task completes only through this
                // callback, so T never carries a value.
                _registration = (IDisposable)cancellationToken.Register(delegate {
                    tcs.TrySetCanceled(cancellationToken);
                }, useSynchronizationContext: false);
                Task = tcs.Task;
            }

            /// <summary>Gets a Task that is completed when the <see cref="CancellationToken"/> is signaled.</summary>
            public Task<T> Task { get; }

            public void Dispose()
            {
                _registration?.Dispose();
            }
        }
    }
}
