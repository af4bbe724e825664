/*
 * Concrete multi-practice provider that passes its own class name as the channel prefix, keeping
 * its channels apart from the multi-game ones.
 */
using ReactiveUI;
using Pelberia.Common;

namespace Pelberia.Baseball.Core.Services
{
    public class MessageBusMultiPracticeStateProvider : MessageBusCommonMultiEntityStateProvider, IMultiPracticeStateProvider
    {
        public MessageBusMultiPracticeStateProvider(IMessageBus bus)
            : base(bus, nameof(MessageBusMultiPracticeStateProvider))
        {

        }
    }
}
