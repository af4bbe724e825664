/*
 * Builds IStateMessage wrappers over a ReactiveUI message bus for zero to three payload types.
 * Each wrapper is tied to a contract string made from the provider and the contract name. When a
 * scheduler is supplied, it is registered on the bus for that contract before the wrapper is
 * created. The one-type form registers it for T. The non-generic form registers it for object. The
 * multi-value forms register it for the matching Tuple type.
 */
using ReactiveUI;
using System;
using System.Reactive.Concurrency;
using Pelberia.Common;

namespace Pelberia.Baseball.Core.Services.StateProvider;

/// <summary>
/// Provides extension methods for the <see cref="IMessageBus"/> for creating
/// IStateMessages based on the contract name.
/// </summary>
internal static class StateProviderExtensions
{
    public static IStateMessage CreateStateMessage(this IMessageBus bus, object provider, string contract, IScheduler scheduler = null)
    {
        string contractName = BuildContractName(provider, contract);
        if (scheduler is not null)
        {
            // Registered for object, the message type of the non-generic wrapper returned below.
            bus.RegisterScheduler<object>(scheduler, contractName);
        }

        return new MessageBusStateMessage(bus, contractName);
    }
    
    public static IStateMessage<T> CreateStateMessage<T>(this IMessageBus bus, object provider, string contract, IScheduler scheduler = null)
    {
        string contractName = BuildContractName(provider, contract);
        if (scheduler is not null)
        {
            bus.RegisterScheduler<T>(scheduler, contractName);
        }

        return new MessageBusStateMessage<T>(bus, contractName);
    }
    
    public static IStateMessage<T1, T2> CreateStateMessage<T1, T2>(this IMessageBus bus, object provider, string contract, IScheduler scheduler = null)
    {
        string contractName = BuildContractName(provider, contract);
        if (scheduler is not null)
        {
            // Registered for Tuple<T1, T2> as one type, not for T1 or T2 on its own.
            bus.RegisterScheduler<Tuple<T1, T2>>(scheduler, contractName);
        }

        return new MessageBusStateMessage<T1, T2>(bus, contractName);
    }
    
    public static IStateMessage<T1, T2, T3> CreateStateMessage<T1, T2, T3>(this IMessageBus bus, object provider, string contract, IScheduler scheduler = null)
    {
        string contractName = BuildContractName(provider, contract);
        if (scheduler is not null)
        {
            // Registered for Tuple<T1, T2, T3>, in the same way as the two-value overload.
            bus.RegisterScheduler<Tuple<T1, T2, T3>>(scheduler, contractName);
        }

        return new MessageBusStateMessage<T1, T2, T3>(bus, contractName);
    }

    private static string BuildContractName(object provider, string contract)
    {
        // The provider is turned into text through its ToString. For example, a provider that
        // prints "Scouting" with contract "Changed" gives "Scouting.Changed", and a null provider
        // gives just "Changed".
        return provider is not null ? provider + "." + contract : contract;
    }
}
