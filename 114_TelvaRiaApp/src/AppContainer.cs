/*
 * Wraps a LightInject ServiceContainer behind a fluent registration API, where each Register
 * method forwards to the container and returns the same AppContainer so calls chain. Current is
 * one shared static instance. GetInstance and TryGetInstance resolve from the container, and
 * Dispose disposes it. Factory overloads receive this wrapper. A separate extension registers
 * views for ReactiveUI view models.
 */
using System;
using System.Linq.Expressions;
using LightInject;
using ReactiveUI;
using TelvaRia.App.Utilities;
using Pelberia.Common;

namespace TelvaRia.App;

public class AppContainer : IDisposable
{
    internal ServiceContainer Container;
    public AppContainer()
    {
        // Automatic property injection is off, and the two calls below turn injection back on only
        // for constructors and properties marked with LightInject's annotation.
        Container = new ServiceContainer(new ContainerOptions()
        {
            EnablePropertyInjection = false
        });
        Container.EnableAnnotatedConstructorInjection();
        Container.EnableAnnotatedPropertyInjection();
    }
            
    public AppContainer RegisterOrdered<TContract>(params Type[] implementationTypes)
    {
        // The lifetime selector returns null for every type, so each ordered implementation is
        // registered without a lifetime.
        Container.RegisterOrdered(typeof (TContract), implementationTypes, _ => null);
        return this;
    }
    
    public AppContainer RegisterService<TImplementation>()
    {
        return RegisterService<TImplementation, TImplementation>();
    }

    public AppContainer RegisterService<TContract, TImplementation>()
        where TImplementation : TContract
    {
        Container.Register<TContract, TImplementation>();
        return this;
    }
    
    public AppContainer RegisterViewModel<TImplementation>()
        where TImplementation : ViewModelBase
    {
        Container.Register<TImplementation>();
        return this;
    }

    /// <summary>
    /// The factory receives this wrapper rather than LightInject's factory, so it can resolve other
    /// services through GetInstance or TryGetInstance.
    /// </summary>
    public AppContainer RegisterService<TContract>(Func<AppContainer, TContract?> factory)
    {
        Container.Register<TContract>(f => factory(this));
        return this;
    }
            
    /// <summary>
    /// Registers a factory that takes one runtime argument. It is resolved by passing a TValue to
    /// GetInstance, as LightInjectDependencyResolver's two-type GetService does.
    /// </summary>
    public AppContainer RegisterService<TContract, TValue>(Func<AppContainer, TValue, TContract?> factory)
    {
        Container.Register<TValue, TContract>((f, s) => factory(this, s));
        return this;
    }
    
    public AppContainer RegisterService<TContract, TImplementation>(string serviceName)
        where TImplementation : TContract
    {
        Container.Register<TContract, TImplementation>(serviceName);
        return this;
    }

    /// <summary>
    /// PerContainerLifetime gives one instance per container, created on first resolve. The
    /// Register overloads without it get no lifetime, so each resolve builds a new instance.
    /// </summary>
    public AppContainer RegisterSingleton<TImplementation>()
    {
        Container.Register<TImplementation>(new PerContainerLifetime());
        return this;
    }

    public AppContainer RegisterSingleton<TContract, TImplementation>()
        where TImplementation : TContract
    {
        Container.Register<TContract, TImplementation>(new PerContainerLifetime());
        return this;
    }
    
    public AppContainer RegisterSingleton<TContract>(Func<AppContainer, TContract?> factory)
    {
        Container.Register(f => factory(this), new PerContainerLifetime());
        return this;
    }
            
    public AppContainer RegisterDecorator<TContract, TImplementation>()
        where TImplementation : TContract
    {
        Container.Decorate<TContract, TImplementation>();
        return this;
    }

    /// <summary>
    /// The contract resolves through TImplementation's own registration and lifetime, then casts
    /// with as, so it yields null when the instance does not implement TContract.
    /// </summary>
    public AppContainer RegisterUsing<TContract, TImplementation>() where TContract : class
    {
        Container.Register<TContract>(s => s.GetInstance<TImplementation>() as TContract);
        return this;
    }
            
    public AppContainer RegisterInstance<TContract, TImplementation>(TImplementation instance)
        where TImplementation : TContract
    {
        Container.RegisterInstance(typeof(TContract), instance);
        return this;
    }

    public AppContainer RegisterInstance<TImplementation>(TImplementation instance, string name)
    {
        Container.RegisterInstance(instance, name);
        return this;
    }

    /// <summary>
    /// Any constructor parameter of type TDependency is filled from the first runtime argument
    /// passed when resolving.
    /// </summary>
    public AppContainer RegisterConstructorDependency<TDependency>()
    {
        Container.RegisterConstructorDependency(
            (factory, info, runtimeArguments) => (TDependency)runtimeArguments[0]);

        return this;
    }
    
    public static AppContainer Current { get; } = new AppContainer();

    public AppContainer RegisterCommonServices()
    {
        Container.RegisterMessageBoxService();
        this.RegisterModalsService();
        return this;
    }
            
    public TContract GetInstance<TContract>() => Container.GetInstance<TContract>();

    public TContract? TryGetInstance<TContract>() => Container.TryGetInstance<TContract>();

    public AppContainer RegisterService<TService>(TService implementation)
    {
        Container.RegisterInstance(implementation);
        return this;
    }
    
    public void Dispose()
    {
        Container.Dispose();
    }
}

public static class ViewForRegistrationExtensions
{
    /// <summary>
    /// Registers the view under its own type and as IViewFor&lt;VM&gt;, so it can be resolved by
    /// either. Pass false to skip registering VM.
    /// </summary>
    public static AppContainer RegisterViewFor<VM, V>(this AppContainer container, bool registerviewModel = true)
        where VM : ViewModelBase
        where V : class, IViewFor<VM>
    {
        if (registerviewModel)
        {
            container.Container.Register<VM>();   
        }
        container.Container.Register<V>();
        container.Container.Register<IViewFor<VM>, V>();
        return container;
    }
}
