/*
 * Declares a paged season query on top of the read and write commands for Season.
 */
using System.Threading;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Operations;

namespace Pelberia.Api.Commands.Operations
{
    public interface ISeasonCommands : IReadWriteCommands<Season>
    {
          /// <summary>
          /// Every filter is optional; a league can be given by string id or by numeric iid.
          /// </summary>
          Task<PagedResponse<Season>> Get(
            string sportId = null,
            string leagueId = null,
            uint? leagueIid = null,
            int? skip = null,
            int? take = null,
            CancellationToken cancellationToken = default);
    }
}
