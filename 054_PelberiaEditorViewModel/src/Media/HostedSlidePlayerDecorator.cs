/*
 * Adds the slide-player control surface on top of the hosted decorator. Rate, scrubbing, seeking,
 * timeline markers and the stateful-pause and induced-play switches all forward to the wrapped
 * player through its ISlidePlayerControlSet view. Only loading and closing carry host bookkeeping,
 * and both are inherited from the base class.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using ReactiveUI;
using Splat;
using System.Runtime.CompilerServices;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Model.Playback;

namespace Pelberia.Editor.ViewModel.Media;

public class HostedSlidePlayerDecorator : HostedMediaPlayerDecorator<ISlidePlayerControlSet>, ISlidePlayerControlSet
{
    /// <summary>
    /// The constructor does not check that the player implements ISlidePlayerControlSet; if it does
    /// not, Player is null and every member below throws NullReferenceException on first use.
    /// </summary>
    public HostedSlidePlayerDecorator(
        MediaPlayerHostViewModel host,
        IMediaPlayer player)
        :base(
            host,
            player)
    {
        
    }

    /// <summary>
    /// Handlers attach to the inner player's event, just as the base-class events do.
    /// </summary>
    public event Action? PlaybackRateChanged
    {
        add => Player!.PlaybackRateChanged += value;
        remove => Player!.PlaybackRateChanged -= value;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public void ScrubTo(double position) => Player!.ScrubTo(position);
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public void SeekTo(double position) => Player!.SeekTo(position);

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public void SetRate(double rate) => Player!.SetRate(rate);

    public event Action<VideoTimelineMarker>? MarkerHit
    {
        add => Player!.MarkerHit += value;
        remove => Player!.MarkerHit -= value;
    }

    /// <summary>
    /// The source id is passed through unchanged, so the wrapped player decides how pauses from
    /// several sources combine.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public void ExitStatefulPause(string sourceId) => Player!.ExitStatefulPause(sourceId);
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public void EnterStatefulPause(string sourceId) => Player!.EnterStatefulPause(sourceId);
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public void EnterInducedPlay() => Player!.EnterInducedPlay();
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public void ExitInducedPlay() => Player!.ExitInducedPlay();
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public bool IsStatefulPause() => Player!.IsStatefulPause();
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public void SetMarker(VideoTimelineMarker marker) => Player!.SetMarker(marker);
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [DebuggerStepThrough]
    public void ClearMarker(string id) => Player!.ClearMarker(id);
    /// <summary>
    /// Unlike the neighbouring forwarders, this one carries no inlining or step-through attributes,
    /// so the debugger steps into it.
    /// </summary>
    public IEnumerable<VideoTimelineMarker> GetMarkers() => Player!.GetMarkers();
}
