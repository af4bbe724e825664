/*
 * Pub-sub event announcing a change in auto-saved edit registration.
 */
using Pelberia.Editor.Infrastructure.Events;

namespace Pelberia.Editor.Model.Events;
public class AutoSavedEditRegistrationChangedEvent : PubSubEvent<AutoSavedEditRegistrationEventArgs>
{
}
