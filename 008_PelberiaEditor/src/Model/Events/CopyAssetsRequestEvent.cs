/*
 * Pub-sub event requesting that assets be copied to a panel.
 */
using Pelberia.Editor.Infrastructure.Events;

namespace Pelberia.Editor.Model.Events;
public class CopyAssetsRequestEvent : PubSubEvent<CopyAssetsRequestEventArgs>
{
}
