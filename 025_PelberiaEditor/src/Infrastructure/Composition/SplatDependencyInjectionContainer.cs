/*
 * Implements IDependencyInjectionContainer over a Splat ModernDependencyResolver that each
 * instance creates for itself. Registrations and lookups pass straight to the resolver, optionally
 * keyed by a contract string. Transient factories stop producing instances once the container is
 * disposed, and Dispose releases the resolver and drops the reference.
 */
using System;
using System.Collections.Generic;
using Splat;

namespace Pelberia.Editor.Infrastructure.Composition;

public class SplatDependencyInjectionContainer : IDependencyInjectionContainer
{
    private bool _disposed;
    private ModernDependencyResolver _resolver;

    public SplatDependencyInjectionContainer()
    {
        _resolver = new ModernDependencyResolver();
    }

    public object GetService(Type serviceType)
    {
        return _resolver.GetService(serviceType);
    }

    public object GetService(Type serviceType, string contract)
    {
        return _resolver.GetService(serviceType, contract);
    }

    public T GetService<T>()
    {
        return (T)_resolver.GetService(typeof(T));
    }

    public T GetService<T>(string contract)
    {
        return _resolver.GetService<T>(contract);
    }

    public T GetServiceOrDefault<T>()
    {
        return _resolver.GetService<T>();
    }

    public T GetServiceOrDefault<T>(string contract)
    {
        return _resolver.GetService<T>(contract);
    }

    public IEnumerable<T> GetServices<T>()
    {
        return _resolver.GetServices<T>();
    }

    public bool IsDisposed => _disposed;

    public void RegisterTransient<T>(Func<T> valueFactory, string contract = null)
    {
        // The disposed check runs at each resolve, not at registration, so a transient registered
        // before Dispose yields default afterwards instead of running valueFactory.
        var factory = new Func<T>(() => IsDisposed ? default : valueFactory());
        _resolver.Register(factory, contract);
    }

    /// <summary>
    /// Registration is always lazy. Passing lazy false only forces one resolve right away, so the
    /// factory runs now and its instance is the one later calls receive.
    /// </summary>
    public void RegisterSingleton<T>(Func<T> valueFactory, bool lazy = true, string contract = null)
    {
        RegisterAsLazySingleton(valueFactory, contract);
        if (!lazy)
        {
            _resolver.GetService<T>(contract);
        }
    }

    private void RegisterAsLazySingleton<T>(Func<T> valueFactory, string contract)
    {
        _resolver.RegisterLazySingleton(valueFactory, contract);
    }

    /// <summary>
    /// Returns defaultValue only when the resolver gives null for the type.
    /// </summary>
    public object GetServiceOrDefault(Type serviceType, object defaultValue)
    {
        var service = _resolver.GetService(serviceType);
        if (service == null)
            return defaultValue;

        return service;
    }

    public object GetServiceOrDefault(Type serviceType, object defaultValue, string contract)
    {
        var service = _resolver.GetService(serviceType, contract);
        if (service == null)
            return defaultValue;

        return service;
    }

    /// <summary>
    /// Repeated calls return early, so the resolver is disposed only once, and IsDisposed turns
    /// true before the resolver is released.
    /// </summary>
    public void Dispose()
    {
        if (_disposed) return;
        _disposed = true;
        _resolver?.Dispose();
        _resolver = null;
    }
}
