/*
 * Creates a filtering message broker for a module named by string.
 */
namespace TelvaRia.Core.Services.Messaging;

public interface IComponentAwareMessageBrokerFactory
{
    IComponentAwareFilteringMessageBroker GetFilteringMessageBroker(string moduleName);
}
