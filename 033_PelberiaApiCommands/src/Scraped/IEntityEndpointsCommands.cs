/*
 * Declares a search over entity endpoint records, filtered by entity, sport and name. The Sport
 * alias picks LanvaLix.Scraped.Core.Sport.
 */
using LanvaLix;
using LanvaLix.Scraped.ConflictResolution;
using LanvaLix.Scraped.Core;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Api.Commands.Scraped
{
    using Sport = LanvaLix.Scraped.Core.Sport;
    public interface IEntityEndpointsCommands : IReadWriteCommands<EntityEndpointApi>
    {
        /// <summary>
        /// Every filter, skip and take is optional; the nullable enums can be left null.
        /// </summary>
        Task<PagedResponse<EntityEndpointApi>> Search(ConflictResolutionEntity? entity = null, Sport? sport = null, string name = null, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
    }
}
