using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using LightInject;
using Splat;
using TelvaRia.Core.Services;

namespace TelvaRia.App;

/// <summary>
/// Bridges Splat to LightInject: lookups hit the LightInject container, registration checks ask it
/// and the original Splat resolver, and unregistering goes to the original Splat resolver.
/// </summary>
public class LightInjectDependencyResolver : IDependencyResolver, IReadonlyDependencyResolverEx
{
    private IServiceContainer _container;
    private IMutableDependencyResolver _inner;
    private readonly ConcurrentDictionary<(Type, string), string> _latestNames = new();

    public LightInjectDependencyResolver(IMutableDependencyResolver inner, AppContainer container)
    {
        _container = container.Container;
        _inner = inner;

        // Existing Splat logging registrations are copied into LightInject so they stay resolvable
        // after the switch.
        var resolver = inner as IDependencyResolver;
        if (resolver.HasRegistration(typeof(ILogManager)))
        {
            container.RegisterInstance<ILogManager, ILogManager>(resolver.GetService<ILogManager>());
        }
        if (resolver.HasRegistration(typeof(ILogger)))
        {
            container.RegisterInstance<ILogger, ILogger>(resolver.GetService<ILogger>());
        }
    }

    public void Dispose()
    {
        (_inner as IDependencyResolver)?.Dispose();
    }

    public object? GetService(Type serviceType, string? contract = null)
    {
        // Null contract maps to the empty name, which LightInject uses for the default
        // registration. A type and contract registered here resolve to the name of their latest
        // registration, as with Splat.
        return _container.TryGetInstance(serviceType, _latestNames.TryGetValue((serviceType, contract ?? ""), out var name) ? name : contract ?? "");
    }

    public TService? GetService<TService, TParameter>(TParameter parameter)
    {
        return _container.GetInstance<TParameter, TService>(parameter);
    }

    public IEnumerable<object?> GetServices(Type serviceType, string? contract = null)
    {
        // The contract is ignored; all instances of the type are returned.
        return _container.GetAllInstances(serviceType);
    }

    public void Register(Func<object?> factory, Type serviceType, string? contract = null)
    {
        var servicesOfSameType = _container
            .AvailableServices.Where(s =>
                s is ExternalServiceRegistration
                && s.ServiceType == serviceType)
            .OfType<ExternalServiceRegistration>().ToList();

        var serviceName = contract ?? "";
        // A different factory for an already-registered type gets a unique name, e.g. the third
        // one becomes "Type#2", as the container keeps its first registration of a name; the type
        // and contract are looked up under the latest name. Re-registering the same factory keeps
        // the requested contract.
        if (!servicesOfSameType.Any(r => r.OriginalFactory == factory) && servicesOfSameType.Any())
        { //it is allowed to register the same factory with different contracts
            //this will keep the contract used by the developer but, if added, also keep the service resolvable when no contract is provided
            serviceName = $"{serviceType.ToString()}#{servicesOfSameType.Count}";
        }
        _latestNames[(serviceType, contract ?? "")] = serviceName;

        _container.Register(new ExternalServiceRegistration
        {
            ImplementingType = serviceType,
            ServiceType = serviceType,
            FactoryExpression = (Func<IServiceFactory, object?>)(o => factory()),
            OriginalFactory = factory,
            OriginalContract = contract,
            ServiceName = serviceName
        });
    }

    private class ExternalServiceRegistration : ServiceRegistration
    {
        public Func<object?> OriginalFactory { get; set; }
        public string? OriginalContract{ get;  set; }
    }

    public IDisposable ServiceRegistrationCallback(Type serviceType, string? contract, Action<IDisposable> callback)
    {
        // No callbacks are ever raised; the returned handle does nothing.
        return Disposable.Empty;
    }

    public bool HasRegistration(Type serviceType, string? contract = null)
    {
        return _latestNames.ContainsKey((serviceType, contract ?? "")) || _container.CanGetInstance(serviceType, contract ?? "") || _inner.HasRegistration(serviceType, contract);
    }

    public void UnregisterCurrent(Type serviceType, string? contract = null)
    {
        _inner.UnregisterCurrent(serviceType, contract);
    }

    public void UnregisterAll(Type serviceType, string? contract = null)
    {
        _inner.UnregisterAll(serviceType, contract);
    }
}
