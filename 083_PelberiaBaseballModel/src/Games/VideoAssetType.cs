using System;

namespace Pelberia.Baseball.Model.Games
{

    /// <summary>
    /// Any use of Replay raises a compile-time warning. Replays are recorded as their own events
    /// instead.
    /// </summary>
    public enum VideoAssetType
    {
        UntilNextEvent,
        EventOnly,
        [ObsoleteAttribute("Do not use, add Replay event instead.")]
        Replay,

        // The pitch's own clip, the asset the multi-angle views pick first.
        Pitch,

        // Named by the data builders of 077.
        Standard,
        Ondeck,
        // Named by the side-by-side video view model (075): the type reported for a player without one.
        Video,
    }
}
