/*
 * Supplies suspend and resume streams that complete at once without emitting, so subscribers
 * receive no system events.
 */
using Pelberia.Security.IdentityServer;
using System;
using System.Reactive;
using System.Reactive.Linq;

namespace Pelberia.Baseball.NetCoreApp
{
    internal sealed class NetCoreAppSystemService : ISystemService
    {
        public IObservable<Unit> Suspended { get => Observable.Empty<Unit>(); }
        public IObservable<Unit> Resumed { get => Observable.Empty<Unit>(); }
    }
}
