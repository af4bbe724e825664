/*
 * Declares image upload and deletion for any entity type implementing IApiEntity, chosen by the
 * generic argument and addressed by entityId.
 */
using LanvaLix;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Api.Commands.Sport
{
    public interface IUploadCommands
    {
        Task UploadImage<T>(string entityId, Stream stream, CancellationToken cancellationToken = default(CancellationToken)) where T : IApiEntity;

        Task DeleteImage<T>(string entityId, CancellationToken cancellationToken = default(CancellationToken)) where T : IApiEntity;
    }
}
