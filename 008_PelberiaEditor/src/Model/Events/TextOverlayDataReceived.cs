/*
 * Pub-sub event delivering received text overlay data.
 */
using Pelberia.Client.Controls;
using Pelberia.Editor.Infrastructure.Events;

namespace Pelberia.Editor.Model.Events;

public class TextOverlayDataReceived : PubSubEvent<TextOverlayDataReceivedEventArgs>
{
}
