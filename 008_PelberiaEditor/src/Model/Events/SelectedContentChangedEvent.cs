/*
 * Pub-sub event announcing a change of selected content.
 */
using Pelberia.Editor.Infrastructure.Events;

namespace Pelberia.Editor.Model.Events;

public class SelectedContentChangedEvent : PubSubEvent<SelectedContentChangedEventArgs>
{
}
