namespace Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;

/// <summary>
/// The version 1 of the text overlay persistence.
/// </summary>
public class TextOverlayModelV1 : TextOverlayModel
{
    /// <summary>
    /// Must match TextOverlayDeserializerV1.CanHandle.
    /// </summary>
    public const string Version1 = "1.0";

    public TextOverlayModelV1()
    {
        Version = Version1;
    }
}
