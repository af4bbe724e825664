/*
 * Declares the asset-side angle lookup, an async list of Angle for a sport that can be narrowed by
 * type and name.
 */
using LanvaLix.Assets;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Api.Commands.Assets
{
    public interface IAnglesCommands
    {
        Task<IList<Angle>> GetListAsync(string sportId, string type = null, string name = null, CancellationToken cancellationToken = default);
    }
}
