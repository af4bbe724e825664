/*
 * Wraps a LightInject ServiceContainer so callers register and resolve services through one
 * object, with a shared instance available as Current. Registrations without a lifetime are
 * transient, while the singleton overloads use PerContainerLifetime. Services must be registered
 * before GetInstance can resolve them.
 */
using System;
using LightInject;

namespace Pelberia.Baseball.App
{
  public class AppContainer
  {
    /// <summary>
    /// The field is public, so callers can also use the container directly and bypass this wrapper.
    /// </summary>
    public ServiceContainer Container;

    public AppContainer()
    {
      Container = new ServiceContainer();
    }

    /// <summary>
    /// No lifetime is given, so each resolve creates a new instance.
    /// </summary>
    public void RegisterService<TContract, TImplementation>() where TImplementation : TContract
    {
      Container.Register<TContract, TImplementation>(); 
    }

    /// <summary>
    /// Resolving this registration needs the same name.
    /// </summary>
    public void RegisterService<TContract, TImplementation>(string serviceName) where TImplementation : TContract
    {
      Container.Register<TContract, TImplementation>(serviceName); 
    }

    public void RegisterSingleton<TContract, TImplementation>() where TImplementation : TContract
    {
      // PerContainerLifetime creates one instance per container on first resolve and reuses it
      // afterwards.
      Container.Register<TContract, TImplementation>(new PerContainerLifetime());
    }

    public void RegisterInstance<TContract, TImplementation>(TImplementation instance) where TImplementation : TContract
    {
      // Registering under typeof(TContract) means lookups by the contract type find this instance.
      Container.RegisterInstance(typeof(TContract), instance);
    }

    public void RegisterInstance<TImplementation>(TImplementation instance, string name)
    {
      Container.RegisterInstance<TImplementation>(instance, name); 
    }

    public TContract GetInstance<TContract>()
    {
      return Container.GetInstance<TContract>();
    }

    public TContract TryGetInstance<TContract>()
    {
      // Returns default instead of throwing when nothing is registered for TContract.
      return Container.TryGetInstance<TContract>();
    }

    public void RegisterService<TService>(TService implementation)
    {
      if (implementation == null)
      {
        throw new ArgumentNullException("implementation");
      }

      Container.RegisterInstance(implementation);
    }

    public void RegisterService<TService>(Func<TService> factory)
    {
      if (factory == null)
      {
        throw new ArgumentNullException("factory");
      }

      // The lambda ignores LightInject's factory argument and calls the callback on every resolve.
      Container.Register(_ => factory());
    }

    public void RegisterService<TService>(Func<TService> factory, string name)
    {
      if (factory == null)
      {
        throw new ArgumentNullException("factory");
      }

      Container.Register(_ => factory(), name);
    }

    // Simplified API
    public void RegisterSingleton<TContract>(Func<TContract> factoryCallback)
    {
      CommonContract.RequiresArgumentNotNull(factoryCallback != null, "factoryCallback");

      Container.Register(_ => factoryCallback(), new PerContainerLifetime());
    }

    // Fluid API
    public AppContainer RegisterSingleton<TContract>(Func<AppContainer, TContract> factory)
    {
      // The factory receives this wrapper, so it can resolve its dependencies through it;
      // returning this allows chained registrations.
      Container.Register(f => factory(this), new PerContainerLifetime());

      return this;
    }

    /// <summary>
    /// The instance is created once at type initialization and shared by all callers.
    /// </summary>
    public static AppContainer Current { get; } = new AppContainer();
  }
}
