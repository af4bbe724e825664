/*
 * Extends the read-write commands for EntityFile with a batch download-link lookup over entity ids
 * and a lookup by one entity id together with its EntityType.
 */
using LanvaLix;
using LanvaLix.Assets;

using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Api.Commands.Assets
{
    public interface IEntityFilesCommands :
        IReadWriteCommands<EntityFile>
    {
        Task<Response<List<EntityFileDownloadLinks>>> GetDownloadLinksByEntityIds(
            IEnumerable<string> entityIds,
            CancellationToken cancellationToken = default);

        Task<Response<List<EntityFile>>> GetByEntityAndType(
            string entityId,
            EntityType entityType,
            CancellationToken cancellationToken = default);
    }
}
