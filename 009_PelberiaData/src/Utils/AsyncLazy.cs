/*
 * Defers the factory until Value is first read and lets the instance be awaited directly. Dispose
 * disposes the produced value only if the task was ever started.
 */
using System;
using System.Threading.Tasks;

namespace Pelberia.Data.Utils
{
    class AsyncLazy<T> : Lazy<Task<T>>, IDisposable
		where T : IDisposable
    {
		/// <summary>
		/// StartNew followed by Unwrap makes Value the factory's inner task rather than the
		/// wrapping task.
		/// </summary>
		public AsyncLazy(Func<Task<T>> taskFactory) : base(() => Task.Factory.StartNew(taskFactory).Unwrap()) { }

		public System.Runtime.CompilerServices.TaskAwaiter<T> GetAwaiter() { return Value.GetAwaiter(); }

        public async void Dispose()
        {
            if (!IsValueCreated)
            {
                return;
            }

            (await Value).Dispose();
        }
    }
}
