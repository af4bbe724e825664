using Pelberia.Common;
using ReactiveUI;

namespace Pelberia.Baseball.Core.Services
{
    /// <summary>
    /// Provides a means for ViewModels to track changes to the Main Menu.
    /// </summary>
    public sealed class MessageBusMainMenuStateProvider : IMainMenuStateProvider
    {
        public MessageBusMainMenuStateProvider()
            : this(MessageBus.Current)
        {
        }

        public MessageBusMainMenuStateProvider(IMessageBus bus)
        {
            // The fixed "Menu." prefix keeps these channels apart from other providers on the same
            // bus.
            var contract = "Menu.";

            // A message with no payload, used only as a signal that Add New was chosen.
            AddNew = new MessageBusStateMessage(bus, contract + nameof(AddNew));
        }

        public IStateMessage AddNew { get; }
    }
}
