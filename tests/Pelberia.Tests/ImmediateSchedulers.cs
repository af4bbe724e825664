using System.Reactive.Concurrency;
using Pelberia.Client;

namespace Pelberia.Tests;

// Runs every scheduled piece at once on the calling thread, so a view model's reactions are done
// when the call that set them off returns.
internal sealed class ImmediateSchedulers : ISchedulerProvider
{
    public IScheduler MainThread => ImmediateScheduler.Instance;
    public IScheduler TaskPool => ImmediateScheduler.Instance;
    public IScheduler CurrentThread => ImmediateScheduler.Instance;
    public IScheduler EventLoopSchedulerInstance => ImmediateScheduler.Instance;
    public bool IsThrottlingEnabled => false;
}
