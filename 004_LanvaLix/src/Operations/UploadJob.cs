using System;
using System.Collections.Generic;
using LanvaLix.Security;

namespace LanvaLix.Operations
{
    /// <summary>
    /// One uploaded file. FileSize and ActualSize are held separately, so they can differ.
    /// </summary>
    public class UploadFile
    {
        public uint UploadFileId { get; set; }
        public string AliasAssetId { get; set; }
        public uint UploadJobId { get; set; }
        public uint GameId { get; set; }
        public string FileName { get; set; }
        public ulong FileSize { get; set; }
        public ulong ActualSize { get; set; }
        /// <summary>
        /// Held as a byte rather than a bool.
        /// </summary>
        public byte HashChecked { get; set; }
        public double? Bitrate { get; set; }
        public int? VideoWidth { get; set; }
        public int? VideoHeight { get; set; }
        public double? VideoLength { get; set; }
        public string VideoFormat { get; set; }
        public int? VideoChecked { get; set; }
        public string Destination { get; set; }
        public string Path { get; set; }
        public string League { get; set; }
        public int SportTypeId { get; set; }
        public string DownloadLink { get; set; }
        /// <summary>
        /// Typed as VideoUploadAngle despite the Id suffix.
        /// </summary>
        public VideoUploadAngle UploadAngleId { get; set; }
        /// <summary>
        /// Null when the file has no angle index.
        /// </summary>
        public uint? AngleIndex { get; set; }
        public bool IsVideo { get; set; }
        public bool PelberiaOwned { get; set; }
    }

    /// <summary>
    /// An upload of game files and its progress. Assignee, Sport, League and Season may stay empty
    /// only while the job is submitted.
    /// </summary>
    public class UploadJob : ApiEntity
    {
        public UploadJobStatus Status { get; set; }
        /// <summary>
        /// Whole-number percentage; being unsigned, it can never go below zero.
        /// </summary>
        public uint ProgressPercent { get; set; }
        /// <summary>
        /// Marks a job as deleted through this flag.
        /// </summary>
        public bool IsDeleted { get; set; }

        public BasicMonikerRef Game { get; set; }
        public DateTime GameDate { get; set; }
        public OperationsGameStatus GameStatus { get; set; }
        public uint GamePriority { get; set; }

        /// <summary>
        /// Started, Ended and LastStatusUpdate are plain DateTime values; their kind is not
        /// enforced here.
        /// </summary>
        public DateTime Started { get; set; }
        public DateTime Ended { get; set; }
        public DateTime LastStatusUpdate { get; set; }

        /// <summary>
        /// User responsible for Sport. When an upload job is no longer in submitted state, Assignee must be assigned
        /// </summary>
        public UserRef Assignee { get; set; }
        public UserRef Customer { get; set; }

        /// <summary>
        /// Sport reference. When an upload job is no longer in submitted state, Sport field must be assigned
        /// </summary>
        public DocumentRef Sport { get; set; }

        /// <summary>
        /// League reference. When an upload job is no longer in submitted state, League field must be assigned
        /// </summary>
        public MonikerRef League { get; set; }   
        
        /// <summary>
        /// Season reference. When an upload job is no longer in submitted state, Season field must be assigned
        /// </summary>
        public BasicMonikerRef Season { get; set; }

        public string StorageServerName { get; set; }

        public string StorageServerDrive { get; set; }

        public string CustomerComment { get; set; }

        public IList<UploadJobFile> Files { get; set; }

        public List<string> Tickets { get; set; }
    }
}
