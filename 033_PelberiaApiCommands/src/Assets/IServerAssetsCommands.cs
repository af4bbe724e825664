/*
 * Offers only a paged listing of ServerAsset records and a create that yields a string. No update
 * or delete members are declared.
 */
using LanvaLix;
using LanvaLix.Assets;

using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Api.Commands.Assets
{
    public interface IServerAssetsCommands
    {
        Task<PagedResponse<ServerAsset>> Get(
            int? skip = null,
            int? take = null,
            CancellationToken cancellationToken = default);

        Task<string> Create(
            ServerAsset serverAsset,
            CancellationToken cancellationToken = default);
    }
}
