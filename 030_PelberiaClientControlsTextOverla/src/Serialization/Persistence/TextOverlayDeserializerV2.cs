namespace Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;

/// <summary>
/// Deserializer for the version 2 of the text overlay.
/// </summary>
public class TextOverlayDeserializerV2 : TextOverlayDeserializerInitialVersion<TextOverlayModelV2>
{
    /// <inheritdoc />
    public override bool CanHandle(string version)
    {
        // Compared exactly, so "2" or "2.00" is not accepted.
        return version == "2.0";
    }
}
