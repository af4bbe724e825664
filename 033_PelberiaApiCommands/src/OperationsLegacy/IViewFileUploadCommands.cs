/*
 * Declares one legacy call that reads an uploaded file's content as a string.
 */
using System.Threading.Tasks;

namespace Pelberia.Api.Commands.OperationsLegacy
{
    public interface IViewFileUploadCommands
    {
        /// <summary>
        /// Takes a numeric upload file id; the result is a bare string, not a Response.
        /// </summary>
        Task<string> GetFileContent(uint iUploadFileID);
    }
}
