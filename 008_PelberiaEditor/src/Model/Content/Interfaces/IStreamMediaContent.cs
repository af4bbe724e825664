/*
 * Stream content that combines timings, a playback mode and a stream media source, and reports
 * whether a local instance exists.
 */
using Pelberia.Editor.Model.Interfaces;

namespace Pelberia.Editor.Model.Content.Interfaces;

public interface IStreamMediaContent : IStreamContent, IPlaybackTimingsWithPlaybackMode, IMediaSourceProvider<IStreamMediaSource>
{
    bool HasLocalInstance { get; }
}
