/*
 * Read and write commands for permission groups, plus an access check over several group ids, a
 * lookup by group type and an update that also carries user scopes.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Security;

namespace Pelberia.Api.Commands.Security
{
    public interface IPermissionGroupsCommands : IReadWriteCommands<PermissionGroup>
    {
        Task<Response<List<PermissionAccess>>> CheckAccess(string[] groupIds);
        /// <summary>
        /// skip and take page the result and are optional.
        /// </summary>
        Task<PagedResponse<PermissionGroup>> GetByType(PermissionGroupType type, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
        Task UpdateWithUserScopes(PermissionGroup permissionGroup, CancellationToken cancellationToken = default);
    }
}
