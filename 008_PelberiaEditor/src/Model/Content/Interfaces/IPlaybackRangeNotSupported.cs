/*
 * Playback timings whose real duration is set from outside, because no playback range is given.
 */
namespace Pelberia.Editor.Model.Content.Interfaces;

public interface IPlaybackRangeNotSupported : IPlaybackTimings
{
    ulong? RealDuration { get; set; }
}
