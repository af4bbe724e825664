/*
 * Groups the encode command interfaces, so callers reach jobs, instances, notifications, upload
 * files, RTMP endpoints and TalneRa clip updates through one object.
 */
namespace Pelberia.Api.Commands.Encode
{
    public interface IEncodeCommandsContainer
    {
        IEncodeJobCommands EncodeJobs { get; }
        IEncodeInstanceCommands EncodeInstances { get; }
        IEncodeNotificationCommands EncodeNotifications { get; }
        IEncodeUploadFileCommands EncodeUploadFiles { get; }
        IRtmpEndpointCommands RtmpEndpoints { get; }
        ITalneRaCommands TalneRaCommands { get; }
    }
}
