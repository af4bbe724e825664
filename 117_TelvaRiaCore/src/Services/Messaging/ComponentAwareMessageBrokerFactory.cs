/*
 * Hands out filtering brokers bound to one component. Each broker is resolved from the injected
 * Splat resolver, cast to the concrete broker type so ComponentName can be set, and returned.
 */
using Splat;

namespace TelvaRia.Core.Services.Messaging;

public class ComponentAwareMessageBrokerFactory : IComponentAwareMessageBrokerFactory
{
    private readonly IReadonlyDependencyResolver _dependencyResolver;

    public ComponentAwareMessageBrokerFactory(IReadonlyDependencyResolver dependencyResolver)
    {
        _dependencyResolver = dependencyResolver;
    }

    public IComponentAwareFilteringMessageBroker GetFilteringMessageBroker(string componentName)
    {
        // The registration must yield ComponentAwareFilteringMessageBroker or the cast throws; a
        // shared instance would have its name overwritten by each call.
        var messageBroker = (ComponentAwareFilteringMessageBroker)GetFromContainer<IComponentAwareFilteringMessageBroker>();
        messageBroker.ComponentName = componentName;
        return messageBroker;
    }

    private T GetFromContainer<T>()
    {
        return _dependencyResolver.GetService<T>();
    }
}
