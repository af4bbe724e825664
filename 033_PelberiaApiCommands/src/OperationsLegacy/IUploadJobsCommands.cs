/*
 * Declares one legacy call that adds encoded assets.
 */
using LanvaLix;
using LanvaLix.Operations;
using System.Threading.Tasks;

namespace Pelberia.Api.Commands.OperationsLegacy
{
    public interface IUploadJobsCommands
    {
        /// <summary>
        /// Returns a uint in a Response.
        /// </summary>
        Task<Response<uint>> AddEncodedAssets(EncodedAssets assets);
    }
}
