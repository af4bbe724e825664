using Pelberia.Editor.Model.Playback;

namespace Pelberia.Editor.Model.Configuration;

/// <summary>
/// Playback settings: the preferred video quality, whether clips autoplay, and the playback modes
/// of custom and source edits. Version 2 merged the playlist and sequencer modes into the custom
/// edits mode; version 3 derived IsAutoplayClipMode from the two merged modes.
/// </summary>
public class PlaybackOptions : OptionsBase<PlaybackOptions>
{
    public override ushort LatestVersion => 3;

    public EditorVideoQuality VideoQuality { get; set; }

    public bool IsAutoplayClipMode { get; set; }

    public FullGamePlayback CustomEditsPlaybackMode { get; set; }

    public FullGamePlayback SourceEditsPlaybackMode { get; set; }

    [Obsolete("Merged into CustomEditsPlaybackMode in version 2.")]
    public FullGamePlayback PlaylistPlaybackMode { get; set; }

    public FullGamePlayback SequencerPlaybackMode { get; set; }

    [Obsolete("Merged into SourceEditsPlaybackMode in version 2.")]
    public FullGamePlayback SourceEditTimelinePlaybackMode { get; set; }

    [Obsolete]
    public bool? CustomEditClipToClipEnabled { get; set; }
}
