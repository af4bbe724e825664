using System.Threading;
using System.Threading.Tasks;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using LanvaLix.Assets;
using LanvaLix.Baseball;

namespace Pelberia.Baseball.Data.Service
{
    /// <summary>
    /// No-op implementation: both lookups complete with a null content group, saving and the local
    /// raw video updates complete without doing anything, and no local raw video files are found.
    /// </summary>
    public class FakeAssetsDataServiceBase : IAssetsDataServiceBase
    {
        public Task<ContentGroup> LoadContentGroupsByGame(
            string gameId,
            CancellationToken cancellationToken = default) =>
            Task.FromResult((ContentGroup)null!);

        public Task<ContentGroup> LoadContentGroupsByPracticeSession(
            string sessionId,
            CancellationToken cancellationToken = default) =>
            Task.FromResult((ContentGroup)null!);

        public Task SaveContentGroup(ContentGroup contentGroup) => Task.CompletedTask;

        public void UpdateLocalRawVideoFileAssets(IEnumerable<VideoAsset> videoAssets,
            IReadOnlyDictionary<string, string> localRawVideoFiles)
        {
        }

        public Task UpdateLocalRawVideoFileAssets(IEnumerable<VideoAsset> eventAssets, IEnumerable<string> assetIds,
            CancellationToken cancellationToken) => Task.CompletedTask;

        public Task<IReadOnlyDictionary<string, string>> TryGetLocalRawVideoFiles(string aggRootId,
            AggregateRootType rootType, bool mandatory = false, CancellationToken cancellation = default) =>
            Task.FromResult<IReadOnlyDictionary<string, string>>(null);
    }
}
