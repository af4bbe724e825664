/*
 * Container contract: singletons and transients are registered through factory delegates,
 * optionally keyed by a contract string, and resolved by type. The container is disposable and
 * exposes IsDisposed.
 */
using System;
using System.Collections.Generic;

namespace Pelberia.Editor.Infrastructure.Composition;

public interface IDependencyInjectionContainer : IDisposable
{
    void RegisterSingleton<T>(Func<T> valueFactory, bool lazy = true, string contract = null);
    void RegisterTransient<T>(Func<T> valueFactory, string contract = null);
    object GetService(Type serviceType);
    object GetService(Type serviceType, string contract);
    object GetServiceOrDefault(Type serviceType, object defaultValue);
    object GetServiceOrDefault(Type serviceType, object defaultValue, string contract);
    IEnumerable<T> GetServices<T>();

    bool IsDisposed { get; }
}
