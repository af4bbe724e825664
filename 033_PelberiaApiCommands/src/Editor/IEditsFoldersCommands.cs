/*
 * Extends the read-write commands for EditsFolder with a change query, a sport-and-edit-type
 * filter and reparenting.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Editor;

namespace Pelberia.Api.Commands.Editor
{
    public interface IEditsFoldersCommands : IReadWriteCommands<EditsFolder>
    {
        /// <summary>
        /// since, skip and take are nullable and all default to null.
        /// </summary>
        Task<PagedResponse<EditsFolder>> GetUpdated(DateTime? since = default, int? skip = null, int? take = null, CancellationToken cancellationToken = default);

        
        Task<PagedResponse<EditsFolder>> GetBySportAndType(string sportId, EditType editType, int? skip = null, int? take = null, CancellationToken cancellationToken = default);

        /// <summary>
        /// Takes the folder id first, then the parent id.
        /// </summary>
        Task SetParent(string id, string parentId, CancellationToken cancellationToken = default);
    }
}
