/*
 * Signals machine suspend and resume, which stop and restart token refreshing.
 */
using System;
using System.Reactive;

namespace Pelberia.Security.IdentityServer;

public interface ISystemService
{
    IObservable<Unit> Suspended { get; }
    IObservable<Unit> Resumed { get; }
}
