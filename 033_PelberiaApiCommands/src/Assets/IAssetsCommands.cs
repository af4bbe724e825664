/*
 * Defines the command surface for assets. On top of the inherited read-only commands it adds
 * lookups by id set, current user, team, game and practice session, plus angle and
 * downloadable-video queries and create, update, delete, reorder and restore operations. Paged
 * lookups take optional skip and take values, and several let the caller leave event history out
 * of the results. Create and Update each have a single and a batch form, and each form has its own
 * return type.
 */
using LanvaLix;
using LanvaLix.Assets;

using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Api.Commands.Assets
{
    using Asset = LanvaLix.Assets.Asset;
    public interface IAssetsCommands
        : IReadOnlyCommands<Asset>
    {
        /// <summary>
        /// Fetches a page of the assets whose ids are listed. Skip and take default to null and
        /// excludeEventHistory to false, so a call given only ids passes no paging values and keeps
        /// event history.
        /// </summary>
        Task<PagedResponse<Asset>> Get(
            IEnumerable<string> ids,
            int? skip = null,
            int? take = null,
            bool excludeEventHistory = false,
            CancellationToken cancellationToken = default);

        Task<Response<Asset>> GetByIdAndCurrentUser(
            string id,
            bool excludeEventHistory = false,
            CancellationToken cancellationToken = default);

        Task<PagedResponse<Asset>> GetByCurrentUser(
            int? skip = null,
            int? take = null,
            bool includeUploadedOnly = false,
            bool excludeEventHistory = false,
            CancellationToken cancellationToken = default);

        Task<PagedResponse<Asset>> GetByCurrentUserTeam(
            int? skip = null,
            int? take = null,
            bool includeUploadedOnly = false,
            bool excludeEventHistory = false,
            CancellationToken cancellationToken = default);

        Task<PagedResponse<Asset>> GetByGameId(
            string gameId,
            int? skip = null,
            int? take = null,
            CancellationToken cancellationToken = default);

        Task<PagedResponse<Asset>> GetByPracticeSessionId(
            string practiceSessionId,
            int? skip = null,
            int? take = null,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Unlike the other lookups, games are identified here by a uint array. The result pages
        /// LinkedGameAsset items rather than Asset.
        /// </summary>
        Task<LanvaLix.PagedResponse<LanvaLix.Assets.LinkedGameAsset>> GetByLinkedGamesForCurrentUserTeam(
            uint[] gameIids,
            int? skip = null,
            int? take = null,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// gameIds defaults to null, while the practice-session variant below requires its id list.
        /// </summary>
        Task<Response<IEnumerable<AnglesPerGame>>> GetAnglesPerGame(
            IEnumerable<string> gameIds = null,
            CancellationToken cancellationToken = default);

        Task<Response<IEnumerable<AnglesPerPracticeSession>>> GetAnglesPerPracticeSessions(
            IEnumerable<string> practiceSessionIds,
            CancellationToken cancellationToken = default);

        Task<Response<IEnumerable<DownloadableVideoResponse>>> GetAssetsFullVmp4(
            DownloadableVideoRequest assets,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// The single overload yields one string and the batch overload below yields a sequence of
        /// strings.
        /// </summary>
        Task<string> Create(
            Asset asset,
            CancellationToken cancellationToken = default);

        Task<IEnumerable<string>> Create(
            IEnumerable<Asset> assets,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// The single Update yields a bool, while the batch overload yields a Response, so callers
        /// check the outcome differently for each form.
        /// </summary>
        Task<bool> Update(
            Asset asset,
            CancellationToken cancellationToken = default);

        Task<Response> Update(
            IEnumerable<Asset> assets,
            CancellationToken cancellationToken = default);

        Task Delete(
            string id,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// The Obsolete attribute carries only a message, so call sites get a compiler warning that
        /// points to UpdateOrdersAndAngles but still compile.
        /// </summary>
        [System.Obsolete("Will be deprecated by UpdateOrdersAndAngles")]
        Task UpdateOrders(
            IDictionary<string, int> assetsOrders,
            CancellationToken cancellationToken = default);

        Task UpdateOrdersAndAngles(
            IEnumerable<Asset> assets,
            CancellationToken cancellationToken = default);

        Task Restore(
            IEnumerable<string> ids,
            CancellationToken cancellationToken = default);
    }
}
