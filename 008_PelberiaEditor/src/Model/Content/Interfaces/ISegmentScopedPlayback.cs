/*
 * Exposes the segment media source that scopes this playback.
 */
using Pelberia.Editor.Model.Interfaces;

namespace Pelberia.Editor.Model.Content.Interfaces;

public interface ISegmentScopedPlayback
{
    ISegmentMediaSource SegmentVideo { get; }
}
