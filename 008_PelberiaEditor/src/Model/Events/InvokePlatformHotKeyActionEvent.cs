/*
 * Pub-sub event whose payload is a bare int for a platform hot key action.
 */
using Pelberia.Editor.Infrastructure.Events;

namespace Pelberia.Editor.Model.Events;

public class InvokePlatformHotKeyActionEvent : PubSubEvent<int>
{
}
