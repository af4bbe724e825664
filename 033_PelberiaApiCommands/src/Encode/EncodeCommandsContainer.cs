/*
 * Groups the encoding command objects for jobs, instances, notifications, uploaded files, RTMP
 * endpoints and TalneRaCommands under one IEncodeCommandsContainer. The constructor receives each
 * one and exposes it through a get-only property that cannot be replaced later.
 */
using Pelberia.Api.Commands.Encode;

namespace Pelberia.Api.Commands.Encode
{
    /// <summary>
    /// <include file='../Commands.Common/client-docs.xml' path='docs/container[@name="EncodeCommandsContainer"]/*'/>
    /// </summary>
    public class EncodeCommandsContainer : IEncodeCommandsContainer
    {
        /// <inheritdoc/>
        public IEncodeJobCommands EncodeJobs { get; }
        /// <inheritdoc/>
        public IEncodeInstanceCommands EncodeInstances { get; }
        /// <inheritdoc/>
        public IEncodeNotificationCommands EncodeNotifications { get; }
        /// <inheritdoc/>
        public IEncodeUploadFileCommands EncodeUploadFiles { get; }
        /// <inheritdoc/> 
        public IRtmpEndpointCommands RtmpEndpoints { get; }

        /// <inheritdoc/> 
        public ITalneRaCommands TalneRaCommands { get; }


        /// <summary>
        /// Parameter names drop the Encode prefix, so jobs fills EncodeJobs and instances fills
        /// EncodeInstances. Each argument is stored unchanged and without a null check.
        /// </summary>
        public EncodeCommandsContainer(IEncodeJobCommands jobs,
            IEncodeInstanceCommands instances,
            IEncodeNotificationCommands notifications,
            IEncodeUploadFileCommands uploadFiles,
            IRtmpEndpointCommands rtmpEndpoints,
            ITalneRaCommands talneRaCommands)
        {
            EncodeJobs = jobs;
            EncodeInstances = instances;
            EncodeNotifications = notifications;
            EncodeUploadFiles = uploadFiles;
            RtmpEndpoints = rtmpEndpoints;
            TalneRaCommands = talneRaCommands;
        }
    }
}
