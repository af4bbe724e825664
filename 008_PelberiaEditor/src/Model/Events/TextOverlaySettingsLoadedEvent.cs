/*
 * Pub-sub event announcing that text overlay settings were loaded.
 */
using Pelberia.Editor.Infrastructure.Events;

namespace Pelberia.Editor.Model.Events;
public class TextOverlaySettingsLoadedEvent : PubSubEvent<TextOverlaySettingsLoadedEventArgs>
{
}
