/*
 * Declares a search over conflict resolution rulesets. The Sport alias picks
 * LanvaLix.Scraped.Core.Sport.
 */
using LanvaLix;
using LanvaLix.Scraped.ConflictResolution;
using LanvaLix.Scraped.Core;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Api.Commands.Scraped;

using Sport = LanvaLix.Scraped.Core.Sport;

public interface IRulesCommands : IReadWriteCommands<ResolutionRuleset>
{
    /// <summary>
    /// Every filter is optional. enabled is a nullable bool, so null leaves it unset, and mrs takes
    /// an array of SearchSpecification.
    /// </summary>
    Task<PagedResponse<ResolutionRuleset>> Search(
        ConflictResolutionEntity? entity = null,
        Sport? sport = null,
        uint? leagueIid = null,
        string scraperUrl = null,
        bool? enabled = null,
        SearchSpecification[] mrs = null,
        int? skip = null,
        int? take = null,
        CancellationToken cancellationToken = default);
}
