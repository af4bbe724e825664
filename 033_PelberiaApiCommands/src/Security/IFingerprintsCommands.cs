/*
 * Creates fingerprint records; the call returns nothing beyond completing its task.
 */
using System.Threading;
using System.Threading.Tasks;
using LanvaLix.Security;

namespace Pelberia.Api.Commands.Security
{
    public interface IFingerprintsCommands
    {
        Task Create(Fingerprint fingerprint, CancellationToken cancellationToken = default);
    }
}
