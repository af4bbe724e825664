/*
 * Answers arena, game, season-scheduling and game-asset queries by forwarding each call, with its
 * arguments and cancellation token, unchanged to the web provider given at construction. It adds
 * no local store, change merging or query flow, so results and faults are exactly those of that
 * provider.
 */
using System.Collections.Generic;
using Pelberia.Asset.ExternalAssetService.Models.Bralavan.V1;
using Pelberia.Data.Queries;

namespace Pelberia.Data.Composition.OfflineSupport
{
    public class ExternalAssetProvider : IDataExternalAssetProvider
    {
        /// <summary>
        /// Every method calls this provider. The constructor stores it as given.
        /// </summary>
        private readonly IDataExternalAssetProvider _webProvider;

        public ExternalAssetProvider(IDataExternalAssetProvider webProvider)
        {
            _webProvider = webProvider;
        }

        public System.Threading.Tasks.Task<List<Arena>> GetArenas(
            GetArenasRequest request,
            System.Threading.CancellationToken cancellation = default(System.Threading.CancellationToken))
        {
            // The task is returned without await, so there is no extra async state machine and the
            // caller observes the provider's own task directly.
            return _webProvider.GetArenas(request, cancellation);
        }

        public System.Threading.Tasks.Task<List<Game>> GetGames(
            GetGamesRequest request,
            System.Threading.CancellationToken cancellation = default(System.Threading.CancellationToken))
        {
            return _webProvider.GetGames(request, cancellation);
        }

        public System.Threading.Tasks.Task<GameDetail> GetGame(
            long gameId,
            System.Threading.CancellationToken cancellation = default(System.Threading.CancellationToken))
        {
            return _webProvider.GetGame(gameId, cancellation);
        }

        public System.Threading.Tasks.Task<List<CanScheduleSeason>> GetCanScheduleSeason(
            GetCanScheduleSeasonRequest request,
            System.Threading.CancellationToken cancellation = default(System.Threading.CancellationToken))
        {
            return _webProvider.GetCanScheduleSeason(request, cancellation);
        }

        public System.Threading.Tasks.Task<GameAsset> GetGameAsset(
            long gameId,
            System.Threading.CancellationToken cancellation = default(System.Threading.CancellationToken))
        {
            return _webProvider.GetGameAsset(gameId, cancellation);
        }
    }
}
