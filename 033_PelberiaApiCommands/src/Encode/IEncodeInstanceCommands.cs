/*
 * Adds temperature reads and writes, clip cutting, clip generation, EC2 instance creation and STB
 * instance control to the read-write commands for EncodeInstance. Only the three STB methods
 * accept a cancellation token; the rest take none.
 */
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Encode;

namespace Pelberia.Api.Commands.Encode
{
    public interface IEncodeInstanceCommands : IReadWriteCommands<EncodeInstance>
    {
        Task<InstanceTemperature> GetTemperature(string encodeInstanceId);
        Task<Response> SetTemperature(string encodeInstanceId, InstanceTemperature temperature);
        /// <summary>
        /// start and end are unsigned, ruling out negative positions.
        /// </summary>
        Task<string> MuxCut(string assetId, ulong start, ulong end, string clipName, string quality = "");
        /// <summary>
        /// The bounds are named in milliseconds and are unsigned.
        /// </summary>
        Task<string> GetClip(string assetId, ulong startmillis, ulong endmillis, string eventid);
        Task<GenerateClipResult> ClipsGenerate(GenerateClipRequest request);
  
        Task<string> CreateNewEC2DisposableInstance();

        /// <summary>
        /// STB instances are addressed by name.
        /// </summary>
        Task<AwsEc2InstanceInfo> GetStbInstanceInfo(string stbName, System.Threading.CancellationToken cancellationToken = default);
        /// <summary>
        /// Start and stop report a bool rather than a Response.
        /// </summary>
        Task<bool> StartStbInstance(string stbName, System.Threading.CancellationToken cancellationToken = default); 
        Task<bool> StopStbInstance(string stbName, System.Threading.CancellationToken cancellationToken = default);
    }
}
