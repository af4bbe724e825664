/*
 * Pub-sub event carrying a request to copy content rows.
 */
using Pelberia.Editor.Infrastructure.Events;

namespace Pelberia.Editor.Model.Events;
public class CopyContentRowsRequestEvent : PubSubEvent<CopyContentRowsRequestEventArgs>
{
}
