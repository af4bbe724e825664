/*
 * Property-change-notifying flags for which media actions are allowed, whether live preview is on
 * and whether destination and source edits exist. Also exposes an optional stream player mode and
 * a replay flag.
 */
using System.ComponentModel;
using Pelberia.Editor.Model;

namespace Pelberia.Editor.Services.Interfaces;

public interface IMediaControlStateProvider: INotifyPropertyChanged
{
    bool CanAddToDestination { get; }
    bool CanTag { get; }
    bool CanTextOverlay { get; }
    bool CanTrim { get; }

    bool CanCreateClip { get; }
    bool CanStopNewClip { get; }
    bool CanUseFrameNavigation { get; }
    bool CanUseBasicControls { get; }
    bool CanUseAdvancedControls { get; }
    bool CanUseRateDirectionControls { get; }
    bool CanSwitchPlayerMode { get; }

    bool IsLivePreview { get; }

    bool HasDefaultDestinationEdit { get; }
    bool HasActiveDestinationEdit { get; }
    bool HasActiveSourceEdit { get; }

    /// <summary>
    /// Nullable, so a state with no player mode can be reported.
    /// </summary>
    StreamPlaybackMode? PlayerMode { get; }

    bool CanReplayClip { get; }
}
