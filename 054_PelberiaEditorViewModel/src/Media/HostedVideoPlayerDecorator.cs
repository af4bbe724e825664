/*
 * Exposes the video-specific control surface of a hosted player by forwarding each property, event
 * accessor and method straight to the Player supplied through the base class. No fields are added
 * here, so every read and call reaches the wrapped player directly. Event subscriptions are
 * attached to and removed from the player's own events rather than stored on the decorator.
 * Arguments pass through unchanged, so ranges, units, threading and timing are whatever the
 * wrapped player enforces.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Model.Playback;

namespace Pelberia.Editor.ViewModel.Media
{
    /// <summary>
    /// Decorator over a hosted IVideoPlayerControlSet.
    /// </summary>
    public class HostedVideoPlayerDecorator
        : HostedMediaPlayerDecorator<IVideoPlayerControlSet>, IVideoPlayerControlSet
    {
        #region Constructors

        /// <summary>
        /// Host and player go straight to the base constructor; the members below rely on the
        /// base's Player for everything.
        /// </summary>
        public HostedVideoPlayerDecorator(MediaPlayerHostViewModel host, IMediaPlayer player)
            : base(host, player)
        {
        }

        #endregion

        #region Properties

        public bool IsBuffering => Player.IsBuffering;

        public int? MaxVideoRenderedHeight
        {
            get => Player.MaxVideoRenderedHeight;
            set => Player.MaxVideoRenderedHeight = value;
        }

        #endregion // Properties

        #region Events

        /// <summary>
        /// The custom accessors put the handler into the wrapped player's event, not into this
        /// object, so removal only works with the same delegate instance that was added.
        /// </summary>
        public event Action<bool> Buffering
        {
            add
            {
                Player.Buffering += value;
            }
            remove
            {
                Player.Buffering -= value;
            }
        }

        public event Action PlaybackRateChanged
        {
            add
            {
                Player.PlaybackRateChanged += value;
            }
            remove
            {
                Player.PlaybackRateChanged -= value;
            }
        }

        public event Action<VideoTimelineMarker> MarkerHit
        {
            add
            {
                Player.MarkerHit += value;
            }
            remove
            {
                Player.MarkerHit -= value;
            }
        }

        #endregion // Events

        #region Methods

        /// <summary>
        /// Returns whatever enumerable the player gives; no copy is made here.
        /// </summary>
        public IEnumerable<VideoTimelineMarker> GetMarkers()
        {
            return Player.GetMarkers();
        }

        /// <summary>
        /// These attributes recur on the one-line pass-throughs below so a debugger steps over the
        /// wrapper and lands in the player call.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [DebuggerStepThrough]
        public Task Open(PlaylistItem item, CancellationToken cancellationToken)
        {
            return Player.Open(item, cancellationToken);
        }

        /// <summary>
        /// ScrubTo and SeekTo both take a position and differ only in which player method they
        /// reach; the position's units and valid range are defined by the player.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [DebuggerStepThrough]
        public void ScrubTo(double position)
        {
            Player.ScrubTo(position);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [DebuggerStepThrough]
        public void SeekTo(double position)
        {
            Player.SeekTo(position);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [DebuggerStepThrough]
        public void SetIsMuted(bool isMuted)
        {
            Player.SetIsMuted(isMuted);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [DebuggerStepThrough]
        public void SetMarker(VideoTimelineMarker marker)
        {
            Player.SetMarker(marker);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [DebuggerStepThrough]
        public void ClearMarker(string id)
        {
            Player.ClearMarker(id);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [DebuggerStepThrough]
        public void SetRate(double rate)
        {
            Player.SetRate(rate);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [DebuggerStepThrough]
        public void SetVolume(double volume)
        {
            Player.SetVolume(volume);
        }

        /// <summary>
        /// Skip takes a time offset in milliseconds, while SkipFrame and ScrubFrame below take a
        /// frame count; how a negative value is handled is left to the player.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [DebuggerStepThrough]
        public void Skip(double offsetInMilliseconds)
        {
            Player.Skip(offsetInMilliseconds);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [DebuggerStepThrough]
        public void SkipFrame(int offset)
        {
            Player.SkipFrame(offset);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [DebuggerStepThrough]
        public void ScrubFrame(int offset)
        {
            Player.ScrubFrame(offset);
        }

        /// <summary>
        /// Explicit interface implementation: Close is reachable only through an
        /// IVideoPlayerControl reference, so code holding the decorator type must cast to call it.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [DebuggerStepThrough]
        Task IVideoPlayerControl.Close()
        {
            return Player.Close();
        }

        #endregion // Methods

        #region IStatefulPlayerControl Members

        /// <summary>
        /// Pause sources registered through the decorator land in the player's own bookkeeping, so
        /// entering and exiting may go through the decorator or the player interchangeably.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [DebuggerStepThrough]
        public void ExitStatefulPause(string sourceId)
        {
            Player.ExitStatefulPause(sourceId);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [DebuggerStepThrough]
        public void EnterStatefulPause(string sourceId)
        {
            Player.EnterStatefulPause(sourceId);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [DebuggerStepThrough]
        public void EnterInducedPlay()
        {
            Player.EnterInducedPlay();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [DebuggerStepThrough]
        public void ExitInducedPlay()
        {
            Player.ExitInducedPlay();
        }

        /// <summary>
        /// Unlike its neighbours this carries no inlining attributes, but it too just reports the
        /// player's answer.
        /// </summary>
        public bool IsStatefulPause()
        {
            return Player.IsStatefulPause();
        }

        #endregion // IStatefulPlayerControl Members
    }
}
