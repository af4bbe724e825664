/*
 * Registers players and control panels, publishes the active player's control state, and tries to
 * read the rate and user-pause flag for a rate toggle.
 */
using System;

namespace Pelberia.Editor.Infrastructure.Interfaces;

public interface IMediaPlaybackService
{
    void RegisterPlayer(IMediaPlayer player);
    void RegisterControlPanel(IMediaControlPanel controlPanel);
    IObservable<IMediaPlayerControlState> ActivePlayer { get; }
    bool TryGetForRateToggle(out double playbackRate, out bool isPausedByUser);
}
