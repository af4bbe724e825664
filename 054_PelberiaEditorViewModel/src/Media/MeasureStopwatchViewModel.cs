/*
 * Measures a range on the media timeline as a three-state machine: Toggle moves Idle to Started at
 * the playhead, Started to Stopped at the playhead, and Stopped back to Idle with both points
 * zeroed. While Started, the out point follows the playhead, and a seek or a flag drag ends the
 * measurement. Once Stopped, the points can be set directly. Across a content switch,
 * ContentChanging stores the range as margins, and ContentChanged rebuilds positions from them or
 * resets when the content id differs.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using ReactiveUI.SourceGenerators;
using Pelberia.Client.Controls.Slider.ViewModels;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.ViewModel.Abstract;

// ReSharper disable once CheckNamespace

namespace Pelberia.Editor.ViewModel.Media;

public partial class MeasureStopwatchViewModel : ReactiveViewModel {
    public enum MeasureState {
        Idle,
        Started,
        Stopped
    }
    
    /// <summary>
    /// InPosition and OutPosition hold margins (distance from the start and distance back from the
    /// end), not timeline positions.
    /// </summary>
    private sealed class Snapshot(string? contentId, double inPosition, double outPosition, MeasureState state) {
        public readonly string? ContentId = contentId;
        public readonly double InPosition = inPosition;
        public readonly double OutPosition = outPosition;
        public readonly MeasureState State = state;
    }

    /// <summary>
    /// Written by ContentChanging and consumed by ContentChanged; it is null when there was no
    /// content or the stopwatch was hidden.
    /// </summary>
    private Snapshot? _restoringSnapshot;

    [Reactive]
    public partial bool IsVisible { get; private set; }

    [Reactive]
    public partial bool CanHandleDrag { get; private set; }

    [Reactive]
    public partial MeasureState State { get; private set; }

    [Reactive]
    public partial double MeasureInPosition { get; private set; }

    [Reactive]
    public partial double MeasureOutPosition { get; private set; }

    public void Toggle(double playheadPosition) {
        switch (State) {
            case MeasureState.Idle:
                Start(playheadPosition);
                break;
            case MeasureState.Started:
                // The out point is taken before Stop, so Stop can order the two points.
                MeasureOutPosition = playheadPosition;
                Stop();
                break;
            case MeasureState.Stopped:
                Reset();
                break;
            default:
                throw new ArgumentOutOfRangeException($"Unhandled value {State}");
        }
    }

    public void FollowPlayhead(double playheadPosition) {
        if (State == MeasureState.Started) {
            MeasureOutPosition = playheadPosition;
        }
    }

    /// <summary>
    /// A seek while measuring ends the range at the landing position instead of following the
    /// playhead there.
    /// </summary>
    public void OnUserSeek(double landingPosition) {
        if (State == MeasureState.Started) {
            MeasureOutPosition = landingPosition;
            Stop();
        }
    }

    /// <summary>
    /// Freezes the range before a flag is dragged; SetInPoint and SetOutPoint only act in the
    /// Stopped state.
    /// </summary>
    public void OnFlagDragStarted() {
        if (State == MeasureState.Started) {
            Stop();
        }
    }

    public void SetInPoint(ulong value) {
        if (State == MeasureState.Stopped) {
            MeasureInPosition = value;
        }
    }

    public void SetOutPoint(ulong value) {
        if (State == MeasureState.Stopped) {
            MeasureOutPosition = value;
        }
    }

    private void Start(double playheadPosition) {
        MeasureInPosition = playheadPosition;
        MeasureOutPosition = playheadPosition;

        TransitionTo(MeasureState.Started);
    }

    private void Stop() {
        // Keeps In at or before Out: starting at 50 and stopping at 20 gives In 20 and Out 50.
        if (MeasureInPosition > MeasureOutPosition) {
            (MeasureInPosition, MeasureOutPosition) = (MeasureOutPosition, MeasureInPosition);
        }

        TransitionTo(MeasureState.Stopped);
    }

    private void Reset() {
        MeasureInPosition = 0;
        MeasureOutPosition = 0;

        TransitionTo(MeasureState.Idle);
    }

    private void TransitionTo(MeasureState state) {
        var isActive = state != MeasureState.Idle;

        // The flags are set before State, so handlers reacting to State already see matching
        // visibility and drag flags.
        IsVisible = isActive;
        CanHandleDrag = isActive;

        State = state;
    }

    public void ContentChanging(IMediaPlayerContent? current, SliderViewModel slider) {
        if (current?.Content is null || !IsVisible) {
            _restoringSnapshot = null;
            return;
        }
        
        var idleMargin = 0.0;
        var outMargin = 0.0;

        // With trim markers shown, the margins are measured from them: trim in 10 with In 15 gives
        // 5, and trim out 100 with Out 90 gives 10. Negative gaps are clamped to 0.
        if (slider[SliderMarkerType.TrimIn].IsVisible) {
            var relativeStart = slider[SliderMarkerType.TrimIn].Position;
            idleMargin = Math.Max(0, MeasureInPosition - relativeStart);
            var relativeEnd = slider[SliderMarkerType.TrimOut].Position;
            outMargin = Math.Max(0, relativeEnd - MeasureOutPosition);

            _restoringSnapshot = new Snapshot(current.Content?.Id, idleMargin, outMargin, State);
        }
        else {
            // Without trim markers, In is stored as is and the out margin is counted back from the
            // slider's duration.
            idleMargin = MeasureInPosition;
            outMargin = Math.Max(0, slider.Duration - MeasureOutPosition);
            _restoringSnapshot = new Snapshot(current.Content?.Id, idleMargin, outMargin, State);
        }
    }

    public void ContentChanged(IMediaPlayerContent? current, bool isMediaMode) {
        // A missing snapshot, another content id or an Idle snapshot all fall back to a full
        // reset.
        if (current?.Content is null || _restoringSnapshot == null || _restoringSnapshot.ContentId != current.Content.Id || _restoringSnapshot.State == MeasureState.Idle) {
            Reset();
            return;
        }

        switch (_restoringSnapshot.State) {
            case MeasureState.Started:
                TransitionTo(MeasureState.Started);
                break;
            case MeasureState.Stopped:
                // Stop orders the points still held from before the switch; the positions restored
                // below are assigned afterwards.
                Stop();
                break;
        }
        
        if (isMediaMode) {
            var relativeStart = current.Content.GetRelativeStartTime();
            // In media mode the margins are applied to the content's relative start and end times.
            MeasureInPosition = relativeStart + _restoringSnapshot.InPosition;
        
            var relativeEnd = current.Content.GetRelativeEndTime();
            MeasureOutPosition = relativeEnd - _restoringSnapshot.OutPosition;
        }
        else {
            MeasureInPosition = _restoringSnapshot.InPosition;
            var duration = current.Content.GetDuration();
            // Otherwise Out is duration minus margin, floored at 0: a duration of 200 with margin
            // 10 gives 190.
            MeasureOutPosition = Math.Max(0, duration - _restoringSnapshot.OutPosition);
        }
    }
}
