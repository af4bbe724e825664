using Newtonsoft.Json;
using LanvaLix.Operations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace LanvaLix.Encode
{
    /// <summary>
    /// Row of the encoding queue view; items that share one video source can be nested in
    /// SameVideoSourceList.
    /// </summary>
    public class EncodingJobQueueItem
    {
        /// <summary>
        /// The list starts empty so callers can add to it without a null check.
        /// </summary>
        public EncodingJobQueueItem()
        {
            // A deserialized payload without this field keeps the empty list.
            SameVideoSourceList = new List<EncodingJobQueueItem>();
        }

        /// <summary>
        /// Gets the encoding job operations source reference
        /// </summary>
        public string OperationsJobId { get; set; }

        /// <summary>
        /// Gets the encoding job reference
        /// </summary>
        public string EncodeJobId { get; set; }

        /// <summary>
        /// Gets the job chain reference
        /// </summary>
        public ChainRef JobChainRef { get; set; }

        /// <summary>
        /// Gets the job game id reference
        /// </summary>
        public string GameId { get; set; }

        /// <summary>
        /// Gets the job game data identification.
        /// </summary>
        public uint GameIid { get; set; }

        /// <summary>
        /// Gets the job game sport id reference
        /// </summary>
        public string GameSportId { get; set; }

        /// <summary>
        /// Gets the game name reference
        /// </summary>
        public string GameName { get; set; }

        /// <summary>
        /// Gets the game priority
        /// </summary>
        public int GamePriority { get; set; }

        /// <summary>
        /// Gets the game deadline
        /// </summary>
        public DateTime GameDeadline { get; set; }

        /// <summary>
        /// Gets the game asset id reference
        /// </summary>
        public string GameAssetId { get; set; }

        /// <summary>
        /// Date of the game the job belongs to.
        /// </summary>
        public DateTime GameDate { get; set; }

        /// <summary>
        /// Marks which game of a doubleheader this is.
        /// </summary>
        public int GameDoubleHeader { get; set; }

        /// <summary>
        /// Gets the encoder job source type
        /// </summary>
        public JobHandlerType EncoderSourceType { get; set; }

        /// <summary>
        /// Gets the job current status value
        /// </summary>
        public JobStatus EncoderJobStatus { get; set; }

        /// <summary>
        /// Stage of the encoder job, beside EncoderJobStatus.
        /// </summary>
        public EncodeJobStage EncoderJobStage { get; set; }

        /// <summary>
        /// Gets the encoder last status update
        /// </summary>
        public long EncoderLastStatusUpdate { get; set; }

        /// <summary>
        /// Gets the encoded job percentage completed
        /// </summary>
        public double? EncoderPercentageEncoded { get; set; }

        /// <summary>
        /// Gets the encoded instance port
        /// </summary>
        public string EncoderInstancePort { get; set; }

        /// <summary>
        /// Gets the encods machine ip reference
        /// </summary>
        public string EncoderMachineIp { get; set; }

        /// <summary>
        /// Gets the job datacenter.
        /// </summary>
        public string EncoderDatacenter { get; set; }

        /// <summary>
        /// Gets the Application version that attended the current queue item.
        /// </summary>
        public string EncoderApplicationVersion { get; set; }

        /// <summary>
        /// Gets the Vids SDK version that attended the current queue item.
        /// </summary>
        public string EncoderVidSdkVersion { get; set; }

        /// <summary>
        /// Gets the encoder source location.
        /// </summary>
        public List<string> EncoderVideoSource { get; set; }

        /// <summary>
        /// Id of the server that handled the job.
        /// </summary>
        public string EncoderServerId { get; set; }

        /// <summary>
        /// Set when the encoder reports a failure.
        /// </summary>
        public string EncoderFailedReason { get; set; }

        /// <summary>
        /// Other queue items that use the same video source as this one.
        /// </summary>
        public List<EncodingJobQueueItem> SameVideoSourceList { get; set; }

        /// <summary>
        /// Link to log search for this job.
        /// </summary>
        public string KibanaLink { get; set; }

        /// <summary>
        /// Grouping key built from GameIid, the first video source and the chain id; it is left out
        /// of JSON. string.GetHashCode may differ between process runs on .NET Core, so the key
        /// fits only within one process.
        /// </summary>
        [JsonIgnore]
        public string DataKey =>
            new StringBuilder()
                .Append(this.GameIid)
                .Append(this.EncoderVideoSource?.FirstOrDefault())
                .Append(this.JobChainRef?.Id)
                .ToString()
                .GetHashCode()
                .ToString();
    }
}
