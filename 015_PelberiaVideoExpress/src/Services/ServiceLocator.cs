/*
 * A static LightInject container serves as Splat's dependency resolver. The static constructor
 * builds the container and installs a resolver around it, so the first use of any member makes
 * Locator.Current read and write that same container. The Register helpers write straight to the
 * container. Registrations made through Splat's own Register are stored as ServiceRegistrationEx
 * entries named "contract#id", and lookups pick the highest id, so the newest registration for a
 * type and contract wins.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive.Disposables;

using LightInject;
using Splat;

namespace Pelberia.VideoExpress.Services
{
    /// <summary>
    /// Provides a service locator for Splat, a collection of smaller .NET libraries that take on several common cross platform challenges and implements the locator pattern.
    /// </summary>
    public static class ServiceLocator
    {
        /// <summary>
        /// This runs before any member is first used, so Locator.Current is already set by the time
        /// a Register helper runs.
        /// </summary>
        static ServiceLocator()
        {
            _container = new ServiceContainer();
            Initialize();
        }

        /// <summary>
        /// Initializes the service locator to be used with splat.
        /// </summary>
        public static void Initialize()
        {
            // The flag makes repeated calls no-ops, so a later explicit call does not replace the
            // resolver the static constructor installed.
            if (_initialized)
            {
                return;
            }
            var dependencyResolver = new LightInjectDependencyResolver(_container);
            Locator.SetLocator(dependencyResolver);
            _initialized = true;
        }

        /// <summary>
        /// Registers the specified service.
        /// </summary>
        /// <typeparam name="TService">Type of service.</typeparam>
        /// <param name="locator">A mutable dependency resolver.</param>
        public static void Register<TService>(this IMutableDependencyResolver locator)
        {
            // The locator argument is not used. The registration goes into the shared container,
            // which the installed resolver reads.
            _container.Register<TService>();
        }

        /// <summary>
        /// Registers the specified service as a singleton.
        /// </summary>
        /// <typeparam name="TService">Type of service.</typeparam>
        /// <param name="locator">A mutable dependency resolver.</param>
        public static void RegisterSingleton<TService>(this IMutableDependencyResolver locator)
        {
            _container.RegisterSingleton<TService>();
        }

        /// <summary>
        /// Registers a singleton using thread static scope.
        /// </summary>
        /// <typeparam name="TContract">The type of service being registered.</typeparam>
        /// <param name="locator">A mutable dependency resolver.</param>
        /// <param name="factory">The factory method.</param>
        public static void RegisterSingleton<TContract>(this IMutableDependencyResolver locator, Func<TContract> factory)
        {
            // LightInject's PerContainerLifetime keeps the first instance the factory returns and
            // hands it out on each later resolution.
            _container.Register(_ => factory(), new PerContainerLifetime());
        }

        /// <summary>
        /// Registers a mapping between the given service interface and an implementing type.
        /// </summary>
        /// <typeparam name="TContract">The type of service being registered.</typeparam>
        /// <typeparam name="TImplementation">The type of the service that implements the required interface.</typeparam>
        /// <param name="locator">A mutable dependency resolver.</param>
        public static void Register<TContract, TImplementation>(this IMutableDependencyResolver locator)
            where TContract : class
            where TImplementation : class, TContract
        {
            if (typeof(TContract) == typeof(TImplementation))
            {
                _container.Register<TImplementation>();
                return;
            }

            // The implementation is registered only when it is not already there, so an earlier
            // registration of TImplementation, such as a singleton, is kept. The contract then
            // resolves through that registration.
            if (_container.AvailableServices.Any(r => r.ServiceType == typeof(TImplementation)) == false)
                _container.Register<TImplementation>();
            _container.Register(f => (TContract)f.GetInstance<TImplementation>());
        }

        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed")]
        private sealed class LightInjectDependencyResolver : IDependencyResolver
        {
            ~LightInjectDependencyResolver()
            {
                Dispose();
            }

            internal LightInjectDependencyResolver(ServiceContainer serviceContainer)
            {
                _serviceContainer = serviceContainer;
            }

            /// <summary>
            /// A null contract becomes the empty string, so registrations and lookups compare the
            /// same key. serviceType is not used.
            /// </summary>
            private static string GetContractKey(Type serviceType, string contract = null) => contract ?? string.Empty;

            /// <summary>
            /// The newest Splat-side registration for the type and contract is used first. Failing
            /// that, LightInject's registration named by the contract is tried, and last
            /// Activator.CreateInstance, which needs a public parameterless constructor.
            /// </summary>
            public object GetService(Type serviceType, string contract = null)
            {
                contract = GetContractKey(serviceType, contract);
                var serviceRegistrationEx = _serviceContainer.AvailableServices.OfType<ServiceRegistrationEx>()
                    .Where(r => r.ServiceType == serviceType && r.Contract == contract)
                    .OrderByDescending(r => r.Id)
                    .FirstOrDefault();
                if (serviceRegistrationEx != null)
                    return _serviceContainer.GetInstance(serviceType, serviceRegistrationEx.ServiceName);

                return _serviceContainer.TryGetInstance(serviceType, contract) ?? Activator.CreateInstance(serviceType);
            }

            /// <summary>
            /// ServiceRegistrationEx entries match on Contract and other entries match on
            /// ServiceName. Results are yielded lazily, one for each match.
            /// </summary>
            public System.Collections.Generic.IEnumerable<object> GetServices(Type serviceType, string contract = null)
            {
                contract = GetContractKey(serviceType, contract);
                foreach (var r in _serviceContainer.AvailableServices.Where(r => r.ServiceType == serviceType))
                {
                    var ex = r as ServiceRegistrationEx;
                    if (ex != null)
                    {
                        if (ex.Contract != contract) continue;
                    }
                    else
                    {
                        if (r.ServiceName != contract) continue;
                    }

                    yield return _serviceContainer.GetInstance(serviceType, r.ServiceName);
                }
            }

            /// <summary>
            /// The id is the highest existing id for this type and contract plus one. With none,
            /// FirstOrDefault gives 0, so the first id is 1. With ids 1 and 2 present, the new id
            /// is 3 and the name is "contract#3".
            /// </summary>
            public void Register(Func<object> factory, Type serviceType, string contract = null)
            {
                contract = GetContractKey(serviceType, contract);

                int serviceId =
                    (_serviceContainer.AvailableServices.OfType<ServiceRegistrationEx>()
                         .Where(r => r.ServiceType == serviceType && r.Contract == contract)
                         .OrderByDescending(r => r.Id)
                         .Select(r => r.Id)
                         .FirstOrDefault()) + 1;

                _serviceContainer.Register(new ServiceRegistrationEx(factory, serviceType, contract, serviceId));
            }

            /// <summary>
            /// The callback is never invoked, and an empty disposable is returned.
            /// </summary>
            public IDisposable ServiceRegistrationCallback(Type serviceType, string contract, Action<IDisposable> callback)
            {
                return Disposable.Empty;
            }

            /// <summary>
            /// The matching rules are the same as in GetServices, but the method stops at the first
            /// hit.
            /// </summary>
            public bool HasRegistration(Type serviceType, string contract)
            {
                contract = GetContractKey(serviceType, contract);
                foreach (var r in _serviceContainer.AvailableServices.Where(r => r.ServiceType == serviceType))
                {
                    var ex = r as ServiceRegistrationEx;
                    if (ex != null)
                    {
                        if (ex.Contract != contract) continue;
                        return true;
                    }

                    if (r.ServiceName == contract)
                        return true;
                }
                return false;
            }

            /// <summary>
            /// Removing registrations throws for any type and contract.
            /// </summary>
            public void UnregisterCurrent(Type serviceType, string contract = null)
            {
                throw new NotSupportedException("Unregistering services is not supported.");
            }

            public void UnregisterAll(Type serviceType, string contract = null)
            {
                throw new NotSupportedException("Unregistering services is not supported.");
            }

            /// <summary>
            /// Any exception thrown while disposing the container is swallowed.
            /// </summary>
            public void Dispose()
            {
                try
                {
                    _serviceContainer.Dispose();
                }
                catch
                {
                    // ignore
                }
            }

            private readonly ServiceContainer _serviceContainer;

            /// <summary>
            /// The name is unique for each contract and id, so LightInject keeps every registration
            /// side by side instead of replacing the last one. The stored factory ignores its
            /// argument and calls the Splat factory.
            /// </summary>
            private sealed class ServiceRegistrationEx : ServiceRegistration
            {
                internal ServiceRegistrationEx(Func<object> factory, Type serviceType, string contract, int serviceId)
                {
                    Id = serviceId;
                    Contract = contract;
                    ServiceType = serviceType;
                    ImplementingType = serviceType;
                    FactoryExpression = new Func<object, object>(o => factory());
                    ServiceName = $"{contract}#{serviceId}";
                }

                public int Id { get; }

                public string Contract { get; }
            }
        }

        /// <summary>
        /// This single container is shared by the Register helpers and the resolver.
        /// </summary>
        private static readonly ServiceContainer _container;
        private static bool _initialized;
    }
}
