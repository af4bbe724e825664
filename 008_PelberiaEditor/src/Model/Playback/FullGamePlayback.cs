using System;

namespace Pelberia.Editor.Model.Playback;

public enum FullGamePlayback
{
    SingleClip,
    ClipToClip,
    ContinuousPlay,
    SingleClipLoop,
    /// <summary>
    /// Marked obsolete rather than removed, so existing values stay valid.
    /// </summary>
    [Obsolete("Do not use PresentationMode. Use ClipToClip mode instead.")]
    PresentationMode,
    /// <summary>
    /// Values of the older playlist and sequencer playback settings (whole game, clips only, or
    /// both), read only by the playback options migration.
    /// </summary>
    Game,
    Clip,
    GameAndClip
}
