/*
 * Exchanges encode events with delivery for an asset in a data center: one method requests an
 * output location, and the other two signal encode start and end with a path.
 */
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Encode;

namespace Pelberia.Api.Commands.Encode
{
    public interface IEncodeNotificationCommands
    {
        Task<Response<AssetStorageLocation>> RequestOutputLocationFromDelivery(string assetId, string datacenter);
        Task<Response> SignalEncodeEndToDelivery(string assetId, string datacenter, string path);
        Task<Response> SignalEncodeStartToDelivery(string assetId, string datacenter, string path);
    }
}
