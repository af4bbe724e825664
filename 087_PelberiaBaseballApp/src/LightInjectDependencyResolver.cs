using LightInject;
using Splat;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;

namespace Pelberia.Baseball.App
{
  public sealed class LightInjectDependencyResolver : IDependencyResolver
  {
    private IServiceContainer _container = default!;
    private IMutableDependencyResolver _inner = default!;
    private readonly ConcurrentDictionary<(Type, string), string> _latestNames = new();

    public LightInjectDependencyResolver(IMutableDependencyResolver inner, ServiceContainer container)
    {
      _container = container;
      _inner = inner;

      var resolver = inner as IDependencyResolver;

      // Copies the logging services into the container so that lookups through it can find them.
      if (resolver!.HasRegistration(typeof(ILogManager)))
        container.RegisterInstance(resolver.GetService<ILogManager>());

      if (resolver.HasRegistration(typeof(ILogger)))
        container.RegisterInstance(resolver.GetService<ILogger>());
    }

    public void Dispose()
    {
      (_inner as IDependencyResolver)?.Dispose();
    }

    public object? GetService(Type serviceType, string? contract = null)
    {
      // A null contract maps to LightInject's empty default service name. A type and contract
      // registered here resolve to the name of their latest registration, as with Splat.
      return _container.TryGetInstance(serviceType, _latestNames.TryGetValue((serviceType, contract ?? ""), out var name) ? name : contract ?? "");
    }

    public IEnumerable<object> GetServices(Type serviceType, string? contract = null)
    {
      // The contract is ignored, so numbered registrations are included.
      return _container.GetAllInstances(serviceType);
    }

    public void Register(Func<object?> factory, Type serviceType, string? contract = null)
    {
      var existing = _container.AvailableServices
        .Where(s => s is ExternalServiceRegistration && s.ServiceType == serviceType)
        .OfType<ExternalServiceRegistration>()
        .ToList();

      string serviceName = contract ?? "";

      // A new factory for a type that already has registrations gets the name "Type#count", for
      // example "Foo#2" after two, as the container keeps its first registration of a name. The
      // type and contract are looked up under the latest name.
      if (!existing.Any(r => r.OriginalFactory == factory) && existing.Any())
        serviceName = $"{serviceType.ToString()}#{existing.Count}";
      _latestNames[(serviceType, contract ?? "")] = serviceName;

      _container.Register(new ExternalServiceRegistration
      {
        ImplementingType = serviceType,
        ServiceType = serviceType,
        FactoryExpression = new Func<object, object>(o => factory()!),
        OriginalFactory = factory,
        OriginalContract = contract,
        ServiceName = serviceName
      });
    }

    public IDisposable ServiceRegistrationCallback(Type serviceType, string? contract, Action<IDisposable> callback)
    {
      return Disposable.Empty;
    }

    /// <summary>
    /// This checks the registrations made here, the container and the original locator.
    /// </summary>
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

    private class ExternalServiceRegistration : ServiceRegistration
    {
      public Func<object?> OriginalFactory { get; set; } = default!;
      public string? OriginalContract { get; set; }
    }
  }
}
