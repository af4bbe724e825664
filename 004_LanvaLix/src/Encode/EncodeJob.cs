using LanvaLix.Sport;
using System;
using System.Collections.Generic;
namespace LanvaLix.Encode
{
    /// <summary>
    /// Encoding job record; the regions group members by the contract version that added them, so
    /// older clients may leave later groups at their defaults.
    /// </summary>
    public class EncodeJob : ApiEntity
    {
        public DateTime Created { get; set; }

        /// <summary>
        /// Null until the job has started.
        /// </summary>
        public DateTime? StartDate { get; set; }

        /// <summary>
        /// Job identification data
        /// </summary>
        /// <remarks>
        /// Version 1.0 members
        /// </remarks>
        #region Version 1.0 members
        /// <summary>
        /// Reference to the targeted server data
        /// </summary>
        public DocumentRef TargetedMachineRef { get; set; }

        /// <summary>
        /// Targeted machine container name
        /// </summary>
        public string TargetedMachineContainerName { get; set; }

        /// <summary>
        /// Targeted machine host name
        /// </summary>
        public string TargetedMachineHostName { get; set; }

        /// <summary>
        /// Targeted machine private network address (i.e. there's a private network)
        /// </summary>
        public string TargetedMachinePrivateNetworkAddress { get; set; }

        /// <summary>
        /// Targeted machine public network address (i.e. the private network doesn't have Internet connection)
        /// </summary>
        public string TargetedMachinePublicNetworkAddress { get; set; }

        /// <summary>
        /// Targeted machine datacenter name
        /// </summary>
        public string TargetedMachineDatacenterName { get; set; }

        /// <summary>
        /// Reference to the Encode VidSDK Instance catched data
        /// </summary>
        public DocumentRef EncodeInstaceRef { get; set; }

        /// <summary>
        /// Encode vidsdk instance machine name
        /// </summary>
        public string EncodeInstaceMachineName { get; set; }

        /// <summary>
        /// Encode vidsdk instance vidsdk version
        /// </summary>
        public string EncodeVidsdkVersion { get; set; }

        /// <summary>
        /// Encode vidsdk instance manager version
        /// </summary>
        public string EncodeManagerVersion { get; set; }

        /// <summary>
        /// Identification of the data center
        /// </summary>
        public DocumentRef InputDatacenterRef { get; set; }

        /// <summary>
        /// Input datacenter name
        /// </summary>
        public string InputDatacenterName { get; set; }

        /// <summary>
        /// Identification of the operations container
        /// </summary>
        public DocumentRef InputOperationsContainer { get; set; }

        /// <summary>
        /// Identificaton of the input source type
        /// </summary>
        public EncodeSourceType InputSourceType { get; set; }
        #endregion

        /// <summary>
        /// Input data identification
        /// </summary>
        /// <remarks>
        /// Version 1.1 members
        /// </remarks>
        #region Version 1.1
        /// <summary>
        /// URI used as source for the encoding
        /// </summary>
        public string InputUri { get; set; }

        /// <summary>
        /// Duration in milliseconds
        /// </summary>
        public double InputDurationMillis { get; set; }

        /// <summary>
        /// Input upload files metadata
        /// </summary>
        public List<UploadFileContext> InputUploadFiles { get; set; }

        /// <summary>
        /// Encoded game id (if linked with games)
        /// </summary>
        public DocumentRef GameRef { get; set; }

        /// <summary>
        /// Encoded asset id.
        /// </summary>
        public string AssetId { get; set; }

        /// <summary>
        /// Original (hyper) asset Id.
        /// </summary>
        public string OriginalAssetId { get; set; }

        /// <summary>
        /// Storage path used to generate files, used in practices
        /// </summary>
        public string AssetStoragePath { get; set; }

        /// <summary>
        /// Cdn publicly available URL
        /// </summary>
        public string AssetPublicUrlCdn { get; set; }

        /// <summary>
        /// Direct publicly available URL
        /// </summary>
        public string AssetPublicUrlDirect { get; set; }

        /// <summary>
        /// Delivery URL for the asset, next to the CDN and direct URLs.
        /// </summary>
        public string AssetPublicUrlDelivery { get; set; }

        /// <summary>
        /// Current status; StatusUpdates keeps the history of changes.
        /// </summary>
        public EncodeJobStatus JobStatus { get; set; }

        /// <summary>
        /// Collection of when the job status was updated
        /// </summary>
        public List<JobStatusChanged> StatusUpdates { get; set; }

        /// <summary>
        /// Processing stage, tracked apart from JobStatus.
        /// </summary>
        public EncodeJobStage JobStage { get; set; }

        /// <summary>
        /// Frames processed so far.
        /// </summary>
        public int JobProcessedFrames { get; set; }

        /// <summary>
        /// Progress of the job as a fraction or percentage, whichever the encoder reports.
        /// </summary>
        public double JobProcessedPercent { get; set; }

        /// <summary>
        /// Input time processed so far in milliseconds; an int holds up to about 596 hours.
        /// </summary>
        public int JobProcessedMillis { get; set; }

        /// <summary>
        /// CPU use last reported for the job.
        /// </summary>
        public double JobCurrentCpu { get; set; }

        /// <summary>
        /// Set only when the job fails; JobFailedStackTrace holds the matching trace.
        /// </summary>
        public string JobFailedReason { get; set; }

        /// <summary>
        /// Stack trace for the failure in JobFailedReason.
        /// </summary>
        public string JobFailedStackTrace { get; set; }

        /// <summary>
        /// Id of the operations job this encode serves; EncodeStartParametersOperations and
        /// EncodeEndParametersOperations carry the same id.
        /// </summary>
        public string OperationsJobId { get; set; }

        #endregion
        #region Version 1.2
        /// <summary>
        /// This VidSdk Job is to generate a DVR storage video
        /// </summary>
        public bool UseDvrVideoStorage { get; set; }

        /// <summary>
        /// Configured game start time
        /// </summary>
        public DateTime? VideoStorageStartTime { get; set; }

        /// <summary>
        /// The DVR Device Name
        /// </summary>
        public string StbDeviceName { get; set; }
        #endregion
        #region Version 1.2.4
        /// <summary>
        /// Indicates if is a amendment
        /// </summary>
        public bool IsAmendment { get; set; }

        /// <summary>
        /// Indicates that the encode end delivery notification should be skipped
        /// </summary>
        public bool SkipEncodeEndDeliveryNotification { get; set; }

        #endregion 
    }
}
