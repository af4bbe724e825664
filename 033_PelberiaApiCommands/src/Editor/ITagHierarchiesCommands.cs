/*
 * Adds a sport-filtered, optionally paged query to the read-write commands for TagHierarchy.
 */
using System.Threading;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Editor;

namespace Pelberia.Api.Commands.Editor
{
    public interface ITagHierarchiesCommands : IReadWriteCommands<TagHierarchy>
    {
        /// <summary>
        /// skip and take default to null.
        /// </summary>
        Task<PagedResponse<TagHierarchy>> GetBySport(string sportId, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
    }
}
