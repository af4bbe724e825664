/*
 * Builds typed state-message handles on a ReactiveUI message bus. Each handle is keyed by a
 * contract name made of the provider type's name, a dot and a property name. When a scheduler is
 * given, it is first registered for that contract.
 */
using System.Reactive.Concurrency;
using DynamicData;
using ReactiveUI;
using TelvaRia.Model.DataFilters.Team;
using Pelberia.Common;

namespace TelvaRia.Core.Extensions;

public static class MessageBusExtensions
{
    public static MessageBusStateMessage GetStateMessage<TProvider>(this IMessageBus bus,
        string messagePropertyName, IScheduler? scheduler = null)
    {
        var contractName = BuildContractName<TProvider>(messagePropertyName);

        if (scheduler is not null)
        {
            bus.RegisterScheduler<object>(scheduler, contractName);
        }

        return new MessageBusStateMessage(bus, contractName);
    }

    public static MessageBusStateMessage<TMessage> GetStateMessage<TMessage, TProvider>(this IMessageBus bus,
        string messagePropertyName, IScheduler? scheduler = null)
    {
        var contractName = BuildContractName<TProvider>(messagePropertyName);

        if (scheduler is not null)
        {
            bus.RegisterScheduler<TMessage>(scheduler, contractName);
        }

        return new MessageBusStateMessage<TMessage>(bus, contractName);
    }

    /// <summary>
    /// Yields null when GetCurrentOrDefault returns null, because of the ?. operator.
    /// </summary>
    public static TeamFilter? GetCurrentTeamFilter(this IStateMessage<TeamFilterArgs> stateMessage)
        => stateMessage.GetCurrentOrDefault()?.Filter;

    /// <summary>
    /// A provider type named Foo with property "Bar" gives "Foo.Bar". For generic types Type.Name
    /// carries the arity suffix, such as "List`1", so different type arguments share a contract.
    /// </summary>
    private static string BuildContractName<TProvider>(string messegePropertyName)
        => typeof(TProvider).Name + '.' + messegePropertyName;
}
