/*
 * Reports whether work is in progress, with a message, either overall or for one AppComponent, and
 * signals each progress update through an observable of Unit.
 */
using System;
using System.Reactive;
using TelvaRia.Model;

namespace TelvaRia.Core.StateProviders;

public interface IGlobalProgressStateHolder
{
    bool IsInProgress { get; }
    string Message { get; }
    bool GetIsInProgress(AppComponent component);
    string GetProgressMessage(AppComponent component);
    IObservable<Unit> ProgressUpdated { get; }
}
