/*
 * Adds a lookup by item type to the read-write commands for GenericItem.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Editor;

namespace Pelberia.Api.Commands.Editor
{
    public interface IGenericItemCommands : IReadWriteCommands<GenericItem>
    {
        /// <summary>
        /// Returns a plain List inside the Response, not a PagedResponse.
        /// </summary>
        Task<Response<List<GenericItem>>> GetGenericItemByType(GenericItemType type, CancellationToken cancellationToken = default);
    }
}
