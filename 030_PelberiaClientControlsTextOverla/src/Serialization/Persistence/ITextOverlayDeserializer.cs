/*
 * Contract for turning persisted overlay JSON text into a TextOverlayModel.
 */
namespace Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;

public interface ITextOverlayDeserializer
{
    TextOverlayModel Deserialize(string text);
}
