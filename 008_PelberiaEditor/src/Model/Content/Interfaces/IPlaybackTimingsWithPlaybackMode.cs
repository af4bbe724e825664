/*
 * Playback timings that also carry a settable stream playback mode.
 */
namespace Pelberia.Editor.Model.Content.Interfaces;

public interface IPlaybackTimingsWithPlaybackMode : IPlaybackTimings
{
    StreamPlaybackMode MediaMode { get; set; }
}
