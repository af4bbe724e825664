using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Events;

namespace Pelberia.Editor.ViewModel.Panels;

/// <summary>
///   When the user starts playback after seeking then the seek causes the playback to fire play position events with positions of
///   queued (stale) seek requests and waiting for resulting timecode change makes the playback very jumpy (it quickly goes back and forth between two
///   positions).
///   This component ignores such outdated events and refresh only when they are needed. 
/// </summary>
public class SeekingAwarePositionUpdater : IDisposable
{
    private readonly IEventManager _eventManager;
    private readonly Func<bool> _isPlayingActiveEdit;
    private readonly Action _updateAction;
    private readonly CompositeDisposable _subscriptions = new ();
    private readonly TimeSpan _waitingTime = TimeSpan.FromSeconds (30);
    private readonly uint _waitingCounter = 50;

    private record SeekInfo (
        TimeSpan WaitingTime,
        uint WaitingCounter,
        double? Position,
        IPlaybackContent PlaybackContent,
        DateTime Timestamp)
    {
        private const double PositionTolerance = 1000;

        /// <summary>
        /// Saturates at 0 so a uint never wraps around to its maximum, which would make IsWaiting
        /// true again.
        /// </summary>
        public SeekInfo DecrementWaitingCounter () => this with { WaitingCounter = WaitingCounter > 0 ? WaitingCounter - 1 : 0 };

        public bool ShouldIgnore (double position, IPlaybackContent contentSyncId, DateTime at) =>
            IsWaiting (at) && !IsMatching (position, contentSyncId);

        /// <summary>
        /// Waiting ends as soon as either limit is used up: 30 seconds since the seek, or the
        /// counter reaching 0 after 50 position updates.
        /// </summary>
        bool IsWaiting (DateTime at) => at - Timestamp < WaitingTime && WaitingCounter != 0;

        /// <summary>
        /// The content identity must match and, when the seek gave a position, the update must lie
        /// within PositionTolerance of it before the waiting ends.
        /// </summary>
        bool IsMatching (double position, IPlaybackContent? contentSyncId) =>
            contentSyncId != null && contentSyncId.Equals (PlaybackContent)
            && (Position == null || Math.Abs (position - Position.Value) <= PositionTolerance);
    }

    private SeekInfo? _nextSeekInfo;
    private IDisposable? _timeoutSubscription;

    public SeekingAwarePositionUpdater (IEventManager eventManager, Func<bool> isPlayingActiveEdit, Action updateAction)
    {
        _eventManager = eventManager ?? throw new ArgumentNullException (nameof (eventManager));
        _isPlayingActiveEdit = isPlayingActiveEdit ?? throw new ArgumentNullException (nameof (isPlayingActiveEdit));
        _updateAction = updateAction ?? throw new ArgumentNullException (nameof (updateAction));
    }

    public void Subscribe()
    {
        _eventManager.GetEvent<MediaPlayerContentSeekingEvent> ()
            .Subscribe (MediaPlayerContentSeekingEventHandler)
            .DisposeWith (_subscriptions);
    }

    public void UpdatePosition (double position, IPlaybackContent contentSyncId)
    {
        if (_nextSeekInfo != null)
        {
            // The counter is decremented before the check, so with a counter of 50 the 50th stale
            // update already ends the waiting and is applied.
            _nextSeekInfo = _nextSeekInfo.DecrementWaitingCounter ();

            if (_nextSeekInfo.ShouldIgnore (position, contentSyncId, DateTime.UtcNow))
            {
                return;
            }
        }

        // Reached for matching content or an expired wait; the timer is disposed so it cannot fire
        // a second update for the same seek.
        CancelWaiting ();
        UpdateIfNeeded ();
    }

    private void CancelWaiting()
    {
        _timeoutSubscription?.Dispose ();
        _nextSeekInfo = null;
    }

    private void UpdateIfNeeded()
    {
        if (! _isPlayingActiveEdit ())
        {
            return;
        }

        _updateAction();
    }

    private void MediaPlayerContentSeekingEventHandler (MediaPlayerContentSeekingEventArgs args)
    {
        if (! _isPlayingActiveEdit ())
        {
            return;
        }

        // A new seek replaces any pending wait and restarts both the timer and the counter.
        CancelWaiting ();
        SetupWaiting (TryGetSeekTime (args.SeekMode), args.PlaybackContent);
    }

    /// <summary>
    /// Seek modes other than SeekToTime give a null position.
    /// </summary>
    static double? TryGetSeekTime (SeekMode seekMode) =>
        seekMode is SeekToTime seekToTime ? seekToTime.SeekTime : null;

    private void SetupWaiting (double? seekingTo, IPlaybackContent playbackContent)
    {
        _nextSeekInfo = new SeekInfo (_waitingTime, _waitingCounter, seekingTo, playbackContent, Timestamp: DateTime.UtcNow);

        // The timer callback can run on a scheduler thread, so CancelWaiting and the update run
        // there, not on the caller's thread.
        _timeoutSubscription =
            Observable
                .Timer (_nextSeekInfo.WaitingTime)
                .Subscribe (_ =>
                {
                    // Guarantees one refresh even when no matching update arrives before the
                    // timeout.
                    CancelWaiting();
                    UpdateIfNeeded();
                });
    }

    public void Dispose()
    {
        _timeoutSubscription?.Dispose ();
        _subscriptions.Dispose ();
        GC.SuppressFinalize (this);
    }
}
