/*
 * Pub-sub event carrying an array of edit states to duplicate.
 */
using Pelberia.Editor.Infrastructure.Events;

namespace Pelberia.Editor.Model.Events;
public class DuplicateEditsEvent : PubSubEvent<EditStatesEventArgs>
{
}
