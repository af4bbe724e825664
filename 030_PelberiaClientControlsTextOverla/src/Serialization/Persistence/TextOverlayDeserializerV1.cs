namespace Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;

/// <summary>
/// Deserializer for the initial version of the text overlay.
/// </summary>
public class TextOverlayDeserializerV1 : TextOverlayDeserializerInitialVersion<TextOverlayModelV1>
{
    /// <inheritdoc />
    public override bool CanHandle(string version)
    {
        // Compared exactly, so "1" or "1.0.0" is not accepted.
        return version == "1.0";
    }
}
