namespace Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;

/// <summary>
/// A deserializer of one stored version, picked by the version it can handle.
/// </summary>
public interface ITextOverlayDeserializerEx : ITextOverlayDeserializer, ICanHandleVersion
{
}
