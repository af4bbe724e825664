/*
 * Exposes two localization state messages, for culture changes and for velocity-unit changes. Each
 * is bound to a message bus contract made of "Localization." plus the property name, for example
 * "Localization.CurrentCultureChanged".
 */
using ReactiveUI;
using Pelberia.Common;

namespace Pelberia.Baseball.Core.Services.StateProvider.Localization;

public class MessageBusLocalizationStateProvider : ILocalizationStateProvider
{
    /// <summary>
    /// With no bus given, uses ReactiveUI's shared MessageBus.Current.
    /// </summary>
    public MessageBusLocalizationStateProvider()
    : this(MessageBus.Current)
    {
    }
    
    public MessageBusLocalizationStateProvider(IMessageBus bus)
    {
        var baseContract = "Localization.";
        CurrentCultureChanged = new MessageBusStateMessage(bus, baseContract + nameof(CurrentCultureChanged));
        CurrentMeasureVelocityChanged = new MessageBusStateMessage(bus, baseContract + nameof(CurrentMeasureVelocityChanged));
    }

    public IStateMessage CurrentCultureChanged { get; }

    public IStateMessage CurrentMeasureVelocityChanged { get; }
}
