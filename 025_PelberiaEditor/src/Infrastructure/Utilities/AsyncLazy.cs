/*
 * Lazy whose value is a task that runs the factory on first access; the object can be awaited
 * directly.
 */
using System.Runtime.CompilerServices;

namespace Pelberia.Editor.Infrastructure.Utilities;

public class AsyncLazy<T> : Lazy<Task<T>>
{
    public AsyncLazy(Func<T> valueFactory) :
        base(() => Task.Factory.StartNew(valueFactory))
    {
    }

    /// <summary>
    /// Unwrap turns the started task-of-task into one task, so awaiting yields T.
    /// </summary>
    public AsyncLazy(Func<Task<T>> taskFactory) :
        base(() => Task.Factory.StartNew(taskFactory).Unwrap())
    {
    }

    public TaskAwaiter<T> GetAwaiter() => Value.GetAwaiter();
}
