/*
 * Playable content with a title and an id that declares whether it can be trimmed, switch player
 * mode or start late.
 */
using System.Collections.Generic;
using Pelberia.Editor.Model.Playback;

namespace Pelberia.Editor.Model.Content.Interfaces;

public interface IPlaybackContent : IPlaybackRange
{
    string Title { get; }
    MediaContentType ContentType { get; }

    bool CanTrim { get; }
    bool CanSwitchPlayerMode { get; }
    bool CanStartLate { get; }

    IEnumerable<TrimmingBase> GetTrimmings();
    /// <summary>
    /// Applies a trimming and returns whether it was accepted. The optional source length lets an
    /// implementer check the trim against the media length when that length is known.
    /// </summary>
    bool SetTrimming(TrimmingBase trimming, double? sourceLength);

    string Id { get; }
}
