/*
 * Switches the session playback rate forward or backward on each toggle. ApplyToggle reads the
 * player's current rate and computes the new rate from it and the remembered toggle rate for that
 * direction. If the current rate is an engaged fast-forward or rewind rate, it stores it as the
 * remembered rate. It then sets the new preferred rate and publishes a rate action event for the
 * player.
 */
using System;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Service.Playback;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Interfaces;

#pragma warning disable CS0067, CS0168, CS1591, CS0219, CS8018, SYSLIB0004, SYSLIB0011, SYSLIB0012, SYSLIB0013, SYSLIB0014, SYSLIB0020, SYSLIB0021, SYSLIB0022, SYSLIB0023, SYSLIB0025, SYSLIB0026, SYSLIB0027, SYSLIB0028, SYSLIB0029, SYSLIB0030, SYSLIB0031, SYSLIB0032, SYSLIB0034, SYSLIB0035, SYSLIB0036, SYSLIB0037, SYSLIB0038, SYSLIB0039, SYSLIB0040, SYSLIB0041, SYSLIB0042, SYSLIB0043, SYSLIB0044, SYSLIB0045, SYSLIB0046, SYSLIB0048, SYSLIB0049, SYSLIB0050, SYSLIB0051, SYSLIB0052, SYSLIB0053, SYSLIB0054, SYSLIB0055, SYSLIB0056, SYSLIB0057, SYSLIB0058, SYSLIB0059, SYSLIB0060, SYSLIB0061, SYSLIB0062, SYSLIB0063, SYSLIB0064
#pragma warning disable CA1507, CA1901, CA1701, CA1702, CA1011, CA1018, CA1026, CA1060, CS0105, IDE0060, CA1822, IDE0051, CA1859, CA1861, CA1063, CA1816, IDE0059, CA1860

namespace Pelberia.Editor.Services.SessionPlayback;

public sealed class SessionPlaybackRateToggleService : Interfaces.ISessionPlaybackRateToggle
{
  private readonly IEventManager _eventManager;
  private readonly IMediaPlaybackService _mediaPlaybackService;
  private readonly ISessionPlaybackRatePreference _sessionPlaybackRatePreference;

  public SessionPlaybackRateToggleService(
    IEventManager eventManager,
    IMediaPlaybackService mediaPlaybackService,
    ISessionPlaybackRatePreference sessionPlaybackRatePreference)
  {
    _eventManager = eventManager ?? throw new ArgumentNullException(nameof(eventManager));
    _mediaPlaybackService = mediaPlaybackService ?? throw new ArgumentNullException(nameof(mediaPlaybackService));
    _sessionPlaybackRatePreference =
      sessionPlaybackRatePreference ?? throw new ArgumentNullException(nameof(sessionPlaybackRatePreference));
  }

  public void ToggleForward() => ApplyToggle(isForward: true);

  public void ToggleReverse() => ApplyToggle(isForward: false);

  private void ApplyToggle(bool isForward)
  {
    // When the player cannot supply a rate, the toggle proceeds as if from normal speed 1 with
    // autoplay on.
    if (!_mediaPlaybackService.TryGetForRateToggle(out var current, out var shouldAutoplay))
    {
      current = 1d;
      shouldAutoplay = true;
    }

    // The new rate is computed before the current rate is remembered, so it uses the previously
    // stored toggle rate.
    var newValue = isForward
      ? PlaybackRateStateManager.GetToggledSessionForwardRate(
        current,
        _sessionPlaybackRatePreference.SessionForwardToggleRate)
      : PlaybackRateStateManager.GetToggledSessionReverseRate(
        current,
        _sessionPlaybackRatePreference.SessionReverseToggleRate);

    // At most one direction is remembered per toggle, and a current rate that is neither
    // fast-forward nor rewind leaves both stored rates unchanged.
    if (PlaybackRateStateManager.IsFastForwardSessionRateEngaged(current))
    {
      _sessionPlaybackRatePreference.SetSessionForwardToggleRate(current);
    }
    else if (PlaybackRateStateManager.IsRewindSessionRateEngaged(current))
    {
      _sessionPlaybackRatePreference.SetSessionReverseToggleRate(current);
    }

    _sessionPlaybackRatePreference.SetPreferredRate(newValue);

    // StartPlay is true when autoplay is set and null otherwise; it is never false.
    _eventManager.GetEvent<MediaPlayerActionEvent>()
      .Publish(new MediaPlayerRateActionEventArgs(newValue) { StartPlay = shouldAutoplay ? true : null });
  }
}
