/*
 * Pub-sub event requesting that content rows be copied into a custom edit.
 */
using Pelberia.Editor.Infrastructure.Events;

namespace Pelberia.Editor.Model.Events;

public class CopyContentRowsToCustomEditRequestEvent : PubSubEvent<CopyContentRowsToCustomEditRequestEventArgs>
{
}
