/*
 * Adds typed lookups, lazy caching and constructor injection on top of
 * IDependencyInjectionContainer. CreateInstance picks one public constructor and fills each
 * parameter from caller-supplied arguments, first by name through ITuple pairs and then by type.
 * It resolves the remaining parameters from the container and builds the object with Activator or
 * a supplied creator. The RegisterSingleton and RegisterTransient overloads wrap CreateInstance in
 * a factory, so constructor dependencies are resolved when the container invokes that factory, not
 * at registration.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using DynamicData;
using Pelberia.Client.Attributes;

namespace Pelberia.Editor.Infrastructure.Composition;

public static class IDependencyInjectionContainerExtensions
{
    public static object GetService(this IDependencyInjectionContainer container, Type type)
    {
        return container.GetService(type);
    }

    public static T GetService<T>(this IDependencyInjectionContainer container)
    {
        return (T)container.GetService(typeof(T));
    }

    public static T GetService<T>(this IDependencyInjectionContainer container, string contract)
    {
        return (T)container.GetService(typeof(T), contract);
    }

    /// <summary>
    /// Unlike the container's non-generic GetServiceOrDefault, this returns default(T) (null, or
    /// zero for value types) when nothing is registered, not a fallback chosen by the caller.
    /// </summary>
    public static T GetServiceOrDefault<T>(this IDependencyInjectionContainer container)
    {
        var service = container.GetService(typeof(T));
        if (service == null)
            return default;

        return (T)service;
    }

    public static T GetServiceOrDefault<T>(this IDependencyInjectionContainer container, string contract)
    {
        var service = container.GetService(typeof(T), contract);
        if (service == null)
            return default;

        return (T)service;
    }

    /// <summary>
    /// The Lazy is created only while the caller's field is still null, so the first call fixes the
    /// lookup and later calls reuse its cached Value. A null result is cached as well, so a service
    /// registered after the first call is never seen through the same field.
    /// </summary>
    public static T GetServiceOrDefaultLazy<T>(this IDependencyInjectionContainer container, ref Lazy<T> lazyStorage)
    {
        lazyStorage ??= new Lazy<T>(() =>
        {
            var service = container.GetService(typeof(T));
            if (service == null)
                return default;

            return (T)service;
        });
        return lazyStorage.Value;
    }

    public static T CreateInstance<T>(this IDependencyInjectionContainer container)
    {
        return CreateInstanceInternal<T>(container, null, null);
    }

    /// <summary>
    /// Each tuple is read as (parameter name, value): item 0 is matched against constructor
    /// parameter names and item 1 is passed in, e.g. ("timeout", 30).
    /// </summary>
    public static T CreateInstance<T>(this IDependencyInjectionContainer container, params ITuple[] named)
    {
        return CreateInstanceInternal<T>(container, null, null, named);
    }

    /// <summary>
    /// Argument order does not matter here, because each argument goes to the parameter whose type
    /// accepts it.
    /// </summary>
    public static T CreateInstance<T>(this IDependencyInjectionContainer container, params object[] arguments)
    {
        return CreateInstanceInternal<T>(container, null, null, arguments);
    }

    /// <summary>
    /// When creator is given, it replaces Activator.CreateInstance and receives the filled argument
    /// array. getArgument may replace each value resolved from the container, but it is not
    /// consulted for parameters filled from arguments.
    /// </summary>
    internal static T CreateInstanceInternal<T>(this IDependencyInjectionContainer container, CreateObjectDelegate<T> creator = null, GetArgumentDelegate getArgument = null, params object[] arguments)
    {
        var ctor = GetConstructors<T>();
        // Null arguments are dropped, so passing null never fills a parameter; that parameter
        // falls back to the container.
        var argumentsEnumerable = arguments.Where(arg => arg != null).ToList();
        var parameterInfos = ctor.GetParameters();
        var ctorArgument = new object[parameterInfos.Length];
        // Every tuple name must match some constructor parameter, otherwise the call fails before
        // any argument is bound.
        var namedArguments = argumentsEnumerable.OfType<ITuple>().Select(t => t[0]?.ToString()).ToArray();
        if (!namedArguments.All(na => parameterInfos.Any(cp => cp.Name == na)))
        {
            throw new InvalidOperationException("Some named DI arguments were not found in ctor");
        }

        for (var index = 0; index < parameterInfos.Length; index++)
        {
            var ctr = parameterInfos[index];
            // A named tuple wins over type matching. Only when no tuple names this parameter are
            // the remaining arguments tried by type, and every type-compatible one is collected.
            var named = argumentsEnumerable.OfType<ITuple>().Where(t => t[0]?.ToString() == ctr.Name).Select(t => t[1]).ToArray();
            if (named.Length == 0)
            {
                named = argumentsEnumerable.Where(a => ctr.ParameterType.IsInstanceOfType(a)).ToArray();
            }

            // Values matched by type are removed from the working list, so a later parameter of a
            // compatible type cannot receive the same value again.
            argumentsEnumerable.RemoveMany(named);
            // Example: for a ctor (ILog log, int count) called with arguments (5), count gets 5
            // here, while log has no match and drops through to container resolution below.
            // Passing two strings to a ctor taking two strings throws on the first parameter,
            // because both strings match it.
            switch (named.Length)
            {
                case > 1:
                    throw new InvalidOperationException($"More than one ctor arguments have the same type. Use named injection. Type: {typeof(T)}");
                case 1:
                    var argument = named.First();
                    ctorArgument[index] = argument;
                    continue;
            }

            // When no argument matches, the parameter is resolved from the container, yielding
            // null rather than throwing when the container returns nothing for the type.
            var resolvedServiceValue = container.GetServiceOrDefault(ctr.ParameterType, null);
            if (getArgument != null)
            {
                resolvedServiceValue = getArgument(ctr.ParameterType, resolvedServiceValue);
            }
            ctorArgument[index] = resolvedServiceValue;
        }

        // Activator wraps constructor exceptions in TargetInvocationException; the catch rethrows
        // the inner exception with the type name attached.
        try
        {
            return creator == null ? (T)Activator.CreateInstance(typeof(T), ctorArgument) : creator(ctorArgument);
        }
        catch (TargetInvocationException e)
        {
            throw new InvalidOperationException($"Failed to create {typeof(T)}", e.InnerException);
        }
    }

    /// <summary>
    /// A single public constructor is used directly. With several, the one marked
    /// TestsDependencyConstructor is preferred, then the parameterless one, and otherwise an
    /// ArgumentException is raised.
    /// </summary>
    private static ConstructorInfo GetConstructors<T>()
    {
        var ctors = typeof(T).GetConstructors().Where(c => c.IsPublic).ToArray();
        switch (ctors.Length)
        {
            case 0:
                throw new ArgumentException($"Type {typeof(T).FullName} has no public constructors defined.");
            case > 1:
            {
                var nonDefaultConstructor = ctors.FirstOrDefault(c => c.GetCustomAttribute<TestsDependencyConstructorAttribute>() != null) ?? ctors.FirstOrDefault(c => !c.GetParameters().Any());

                if (nonDefaultConstructor == null)
                {
                    throw new ArgumentException("Type " + typeof(T).FullName + " has more than 1 non-default constructor defined. Add TestsDependencyConstructor Attribute to the one you want to use in tests.");
                }

                return nonDefaultConstructor;
            }
        }

        return ctors.First();
    }

    public delegate T CreateObjectDelegate<out T>(object[] arguments);

    public delegate object GetArgumentDelegate(Type parameterType, object resolvedValue);

    /// <summary>
    /// TImplementation is built via CreateInstance but registered under TInterface, so lookups by
    /// the interface type find it.
    /// </summary>
    public static void RegisterSingleton<TInterface, TImplementation>(this IDependencyInjectionContainer container, bool lazy = true, string contract = null)
        where TImplementation : TInterface
    {
        container.RegisterSingleton(() => (TInterface)CreateInstance<TImplementation>(container), lazy, contract);
    }

    public static void RegisterSingleton<T>(this IDependencyInjectionContainer container, bool lazy = true, string contract = null)
    {
        container.RegisterSingleton(() => CreateInstance<T>(container), lazy, contract);
    }

    public static void RegisterTransient<TInterface, TImplementation>(this IDependencyInjectionContainer container, string contract = null)
        where TImplementation : TInterface
    {
        container.RegisterTransient(() => (TInterface)CreateInstance<TImplementation>(container), contract);
    }

    /// <summary>
    /// Every resolve runs CreateInstance again, so each caller gets a freshly built instance with
    /// freshly resolved dependencies.
    /// </summary>
    public static void RegisterTransient<T>(this IDependencyInjectionContainer container, string contract = null)
    {
        container.RegisterTransient(() => CreateInstance<T>(container), contract);
    }
}
