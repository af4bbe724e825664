using Avalonia.Threading;
using System.Threading.Tasks;
using System;
using System.Threading;

namespace Pelberia.Controls.Wrappers
{
    /// <summary>
    /// The UI dispatcher behind an interface, so view models can be given another one in tests.
    /// </summary>
    public interface IDispatcherWrapper
    {
        bool CheckAccess();

        Task InvokeAsync(Func<Task> callback);

        Task InvokeAsync(Func<Task> callback, DispatcherPriority priority, CancellationToken cancellation);

        void Post(Action action, DispatcherPriority priority = default);

        void VerifyAccess();
    }
}
