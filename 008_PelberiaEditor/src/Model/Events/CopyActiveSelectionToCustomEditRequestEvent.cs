/*
 * Pub-sub event asking to copy the active selection into a custom edit.
 */
using Pelberia.Editor.Infrastructure.Events;

namespace Pelberia.Editor.Model.Events;

public class CopyActiveSelectionToCustomEditRequestEvent : PubSubEvent<CopyActiveSelectionToCustomEditRequestEventArgs>
{
}
