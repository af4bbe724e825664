/*
 * Defines the Baseball-namespace angle lookup. It takes the same parameters as the Assets
 * IAnglesCommands, but its method is named GetList.
 */
using LanvaLix.Assets;

using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Api.Commands.Baseball
{
    public interface IAnglesCommands
    {
        Task<IList<Angle>> GetList(
            string sportId,
            string type = null,
            string name = null,
            CancellationToken cancellationToken = default);
    }
}
