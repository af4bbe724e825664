using Newtonsoft.Json;

namespace Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;

/// <summary>
/// Base deserializer that reads the text overlay json into the given model type.
/// </summary>
public abstract class TextOverlayDeserializerInitialVersion<TTextOverlayModel>
    : ITextOverlayDeserializerEx, ITextOverlayDeserializer, ICanHandleVersion
    where TTextOverlayModel : TextOverlayModel
{
    /// <inheritdoc />
    public abstract bool CanHandle(string version);

    /// <inheritdoc />
    public TextOverlayModel Deserialize(string text)
    {
        // Two separate settings objects: the inner set is given to the shape converter for reading
        // shape configuration bodies, and the outer set also holds that converter.
        var deserializerSettings = TextOverlayJsonSettingsBuilder.CreateForDeserialization();
        var textSettings = TextOverlayJsonSettingsBuilder.CreateForDeserialization();
        textSettings.Converters.Add(new TextOverlayKnownDataConverter(deserializerSettings));

        return JsonConvert.DeserializeObject<TTextOverlayModel>(text, textSettings);
    }
}
