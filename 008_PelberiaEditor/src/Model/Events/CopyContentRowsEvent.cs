/*
 * Pub-sub event carrying content rows to copy between panels.
 */
using Pelberia.Editor.Infrastructure.Events;

namespace Pelberia.Editor.Model.Events;
public class CopyContentRowsEvent : PubSubEvent<CopyContentRowsEventArgs>
{
}
