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
    PresentationMode
}
