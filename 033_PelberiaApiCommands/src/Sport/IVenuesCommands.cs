/*
 * Extends the generic read-write commands for Venue with one paged listing that takes a sport ID
 * and optional skip and take.
 */
using LanvaLix;
using LanvaLix.Sport;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Api.Commands.Sport
{
    public interface IVenuesCommands : IReadWriteCommands<Venue>
    {
        Task<PagedResponse<Venue>> GetBySport(string sportId, int? skip = default(int?), int? take = default(int?), CancellationToken cancellationToken = default(CancellationToken));
    }
}
