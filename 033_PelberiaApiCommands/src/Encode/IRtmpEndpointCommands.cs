/*
 * Adds lookup by key and asset and a stage update to the read-write commands for RtmpEndpoint.
 */
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Encode;

namespace Pelberia.Api.Commands.Encode
{
    public interface IRtmpEndpointCommands : IReadWriteCommands<RtmpEndpoint>
    {
        /// <summary>
        /// Returns the endpoint directly, not wrapped in a Response.
        /// </summary>
        Task<RtmpEndpoint> GetByKeyAndAssetId(string key, string assetId);
        Task<Response> UpdateStage(string rtmpEndpointId, RtmpStage stage);
    }
}
