/*
 * Concrete multi-game provider whose only role is to pass its own class name as the prefix for
 * every inherited channel name.
 */
using ReactiveUI;
using Pelberia.Common;

namespace Pelberia.Baseball.Core.Services
{
    public class MessageBusMultiGameStateProvider : MessageBusCommonMultiEntityStateProvider, IMultiGameStateProvider
    {
        public MessageBusMultiGameStateProvider(IMessageBus bus)
            : base(bus, nameof(MessageBusMultiGameStateProvider))
        {

        }
    }
}
