/*
 * Extends the generic read-write team commands with one call that updates external ids for a given
 * source type in bulk.
 */
namespace Pelberia.Api.Commands.Baseball
{
    using LanvaLix;
    using LanvaLix.Sport;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    public interface ITeamsCommands :
         IReadWriteCommands<Team>
    {
        /// <summary>
        /// The dictionary's string keys each map to a sequence of ExternalSourceId values, so one
        /// call can carry many ids per key.
        /// </summary>
        Task UpdateExternalIds(ExternalSourceType type, Dictionary<string, IEnumerable<ExternalSourceId>> dict,
            CancellationToken cancellationToken = default);
    }
}
