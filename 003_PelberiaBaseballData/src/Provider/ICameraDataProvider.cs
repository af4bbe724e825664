/*
 * Declares three operations: fetch the cameras, make an ICamera instance synchronously, and
 * replace the cameras with a given sequence.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Baseball.Model;

namespace Pelberia.Baseball.Data.Provider
{
    public interface ICameraDataProvider
    {
        Task<IEnumerable<ICamera>> Get(CancellationToken cancellation = default);
        ICamera Create();

        Task Replace(IEnumerable<ICamera> cameras);
    }
}
