/*
 * Lazily starts a value or task factory on the thread pool on first access and caches that single
 * task, so every await of the instance shares one result; Unwrap flattens the task-returning
 * factory.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace TelvaRia.Core.Utilities
{
    public class AsyncLazy<T> : Lazy<Task<T>>
    {
        public AsyncLazy(Func<T> valueFactory) :
            base(() => Task.Factory.StartNew(valueFactory))
        { }

       public AsyncLazy(Func<Task<T>> taskFactory) :
            base(() => Task.Factory.StartNew(taskFactory).Unwrap())
        { }

        public TaskAwaiter<T> GetAwaiter()
        {
            return Value.GetAwaiter();
        }
    }
}
