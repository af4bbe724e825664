/*
 * Forwards dispatcher calls to a wrapped IDispatcher. Both InvokeAsync overloads cast it to
 * Dispatcher, so they need a concrete Dispatcher.
 */
using Avalonia.Threading;
using System.Threading.Tasks;
using System;
using System.Threading;

namespace Pelberia.Controls.Wrappers
{
    public class DispatcherWrapper : IDispatcherWrapper, IDispatcher
    {
        private readonly IDispatcher _dispatcher;

        public DispatcherWrapper(IDispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        public bool CheckAccess()
        {
            return _dispatcher.CheckAccess();
        }

        public Task InvokeAsync(Func<Task> callback)
        {
            return ((Dispatcher)_dispatcher).InvokeAsync(callback);
        }

        public Task InvokeAsync(Func<Task> callback, DispatcherPriority priority, CancellationToken cancellation)
        {
            // The dispatcher yields a task of the callback's task; Unwrap makes the result finish
            // when the callback's own task does.
            return ((Dispatcher)_dispatcher).InvokeAsync(callback, priority, cancellation).GetTask().Unwrap();
        }

        public void Post(Action action, DispatcherPriority priority = default)
        {
            _dispatcher.Post(action, priority);
        }

        public void VerifyAccess()
        {
            _dispatcher.VerifyAccess();
        }
    }
}
