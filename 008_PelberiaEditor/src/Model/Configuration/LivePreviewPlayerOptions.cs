namespace Pelberia.Editor.Model.Configuration;

/// <summary>
/// Volume of the live preview player and the volume it returns to when unmuted.
/// </summary>
public class LivePreviewPlayerOptions : OptionsBase<LivePreviewPlayerOptions>
{
    public double Volume { get; set; }

    public double MuteVolume { get; set; }
}
