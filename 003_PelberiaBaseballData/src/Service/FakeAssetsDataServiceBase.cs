using System.Threading;
using System.Threading.Tasks;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using LanvaLix.Assets;
using LanvaLix.Baseball;

namespace Pelberia.Baseball.Data.Service
{
    /// <summary>
    /// No-op implementation: both lookups complete with a null content group, and saving completes
    /// without doing anything.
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
    }
}
