/*
 * Holds the parameters for scheduling an encoding job for a game on a server in a datacenter.
 * UploadFileParameters lists the uploaded files to use, and each file is tied to a segment number,
 * an upload file id and an upload job id.
 */
using System;
using System.Collections.Generic;

namespace LanvaLix.Operations
{
    public class EncodingJob
    {
        public DocumentRef Server { get; set; }
        public DocumentRef Datacenter { get; set; }
        public DocumentRef Game { get; set; }
        public string TemplateId { get; set; }
        public string EncodingContainerId { get; set; }
        public string EncodingIpAddress { get; set; }
        /// <summary>
        /// Whole hours only, stored as an int.
        /// </summary>
        public int DurationInHours { get; set; }
        public DateTime ScheduledStart { get; set; }
        public JobHandlerType JobHandlerType { get; set; }
        /// <summary>
        /// ChainDueDate and, further down, VideoStorageStartTime are nullable, so either can be
        /// left unset.
        /// </summary>
        public DateTime? ChainDueDate { get; set; }
        public UploadFileParameters UploadFileParams { get; set; }
        public string AssigneeId { get; set; }
        public bool AddToExistingTemplate { get; set; }
        public string ServiceId { get; set; }
        public string ServiceUrlResolverId { get; set; }
        public string ServiceAssetUrl { get; set; }
        public bool UseDvrVideoStorage { get; set; }
        public DateTime? VideoStorageStartTime { get; set; }
        public string StbDeviceName { get; set; }
        public bool UseServiceAccount { get; set; }
        public string AngleName { get; set; }
        public uint OwnerIid { get; set; }
    }

    public class UploadFileParameters
    {
        /// <summary>
        /// The game is given here as a uint id, while EncodingJob refers to it by DocumentRef.
        /// </summary>
        public uint GameId { get; set; }
        public List<UploadFileContext> UploadFiles { get; set; }
        public string AliasAssetId { get; set; }
    }

    public class UploadFileContext
    {
        /// <summary>
        /// SegmentNumber is an int here but a uint on EncoderFile, so copying between them needs a
        /// conversion.
        /// </summary>
        public int SegmentNumber { get; set; }
        public uint UploadFileId { get; set; }
        public uint UploadJobId { get; set; }
    }
}
