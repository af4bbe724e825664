namespace Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;

/// <summary>
/// The version 2 of the text overlay persistence.
/// </summary>
public class TextOverlayModelV2 : TextOverlayModel
{
    /// <summary>
    /// Must match TextOverlayDeserializerV2.CanHandle.
    /// </summary>
    public const string Version2 = "2.0";

    public TextOverlayModelV2()
    {
        Version = Version2;
        // V2 always scales with the player.
        ScaleWithVideoPlayer = true;
    }
}
