using System;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Playback;

namespace Pelberia.Editor.Model.Interfaces;

public interface IPlaybackProviderBase
{
    FormalMediaSourceType SourceType { get; }
    MediaLocationType LocationType { get; }
    PlaybackFeatures Features { get; }

    /// <summary>
    /// Position is a double, unlike the ulong times that content reports.
    /// </summary>
    double Position { get; }
    IPlaybackContent Content { get; }

    TimeSpan GetRealDuration();

    /// <remarks>
    /// Absolute duration of the playback since another interface type calculates
    /// the relative duration and will not suffice when precise duration is to be
    /// calculated.
    /// </remarks>
    TimeSpan GetAbsoluteDuration();

    Task Load(object data, CancellationToken cancellation);
    bool CanHandle(IPlaybackContent source);
}

public interface IPlaybackProvider<TSourceType> : IPlaybackProviderBase where TSourceType : IPlaybackContent
{
    /// <summary>
    /// Hides the base Content with the typed content, and both should return the same object.
    /// </summary>
    new TSourceType Content { get; }

    /// <summary>
    /// Item1 reports success, and Item2 carries provider-specific data.
    /// </summary>
    Task<Tuple<bool, object>> TrySetPlayback(TSourceType content, PlaybackConfiguration configuration, CancellationToken cancellation);
}
