/*
 * Fetches one encode upload file by its unsigned numeric id.
 */
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Encode;

namespace Pelberia.Api.Commands.Encode
{
    public interface IEncodeUploadFileCommands
    {
        Task<Response<EncodeUploadFile>> GetUploadFile(uint uploadFileId);
    }
}
