/*
 * Playable content with comments and optional in, out, media and duration times; null means the
 * value is not set.
 */
namespace Pelberia.Editor.Model.Content.Interfaces;

public interface IMediaContent : IPlaybackContent
{
    string Comments { get; }

    ulong? InPointTime { get; }
    ulong? OutPointTime { get; }

    ulong? MediaInPointTime { get; }
    ulong? MediaOutPointTime { get; }

    ulong? Duration { get; }
}
