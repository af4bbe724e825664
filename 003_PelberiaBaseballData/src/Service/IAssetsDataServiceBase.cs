using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using LanvaLix.Assets;

namespace Pelberia.Baseball.Data.Service;

/// <summary>
/// Content groups and local raw video files for games and practice sessions.
/// </summary>
public interface IAssetsDataServiceBase
{
    /// <summary>
    /// Loads the content groups by game.
    /// </summary>
    Task<ContentGroup> LoadContentGroupsByGame(string gameId, CancellationToken cancellationToken = default);

    /// <summary>
    /// Loads the content groups by practice session.
    /// </summary>
    Task<ContentGroup> LoadContentGroupsByPracticeSession(string sessionId, CancellationToken cancellationToken = default);

    /// <summary>
    /// Updates local raw video file assets.
    /// </summary>
    void UpdateLocalRawVideoFileAssets(IEnumerable<VideoAsset> videoAssets, IReadOnlyDictionary<String, String> localRawVideoFiles);

    /// <summary>
    /// Updates local raw video file assets.
    /// </summary>
    Task UpdateLocalRawVideoFileAssets(IEnumerable<VideoAsset> eventAssets, IEnumerable<String> assetIds, CancellationToken cancellationToken);

    /// <summary>
    /// Saves the content group.
    /// </summary>
    Task SaveContentGroup(ContentGroup contentGroup);

    /// <summary>
    /// Tries to retrieve the local raw video files for the specified aggregate root.
    /// </summary>
    Task<IReadOnlyDictionary<String, String>> TryGetLocalRawVideoFiles(String aggRootId, AggregateRootType rootType, Boolean mandatory = false, CancellationToken cancellation = default);
}
