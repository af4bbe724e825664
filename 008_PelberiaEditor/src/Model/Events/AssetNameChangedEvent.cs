/*
 * Pub-sub event announcing that an asset's name changed.
 */
using Pelberia.Editor.Infrastructure.Events;

namespace Pelberia.Editor.Model.Events;
public class AssetNameChangedEvent : PubSubEvent<AssetNameChangedEventEventArgs>
{
}
