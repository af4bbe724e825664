using System;
using System.Diagnostics.CodeAnalysis;
using Pelberia.Baseball.Model;
using LanvaLix.Local;

namespace LanvaLix.Local
{
    /// <summary>
    /// Represents a video to import.
    /// </summary>
    public sealed class VideoImport
    {
        /// <summary>
        /// Gets the asset id.
        /// </summary>
        /// <value>
        /// The asset id.

        /// </value>
        public string Id
        {
            // Id is read-only and always mirrors AssetId, so setting AssetId is the only way to
            // change it.
            get => AssetId;
        }

        /// <summary>
        /// Gets or sets the asset id.
        /// </summary>
        /// <value>
        /// The asset id.
        /// </value>
        public string AssetId { get; set; }

        /// <summary>
        /// Gets or sets the name of the file.
        /// </summary>
        /// <value>
        /// The name of the file.
        /// </value>
        public string FileName { get; set; }

        /// <summary>
        /// Gets or sets the source file path.
        /// </summary>
        /// <value>
        /// The source file path.
        /// </value>
        public string SourceFilePath { get; set; }

        /// <summary>
        /// Gets or sets the angle.
        /// </summary>
        /// <value>
        /// The angle.
        /// </value>
        public BasicMonikerRef Angle { get; set; }

        /// <summary>
        /// Gets the idx identifier.
        /// </summary>
        /// <value>
        /// The idx identifier.
        /// </value>
        public int AngleIndex { get; set; }

        /// <summary>
        /// Gets or sets the video bit rate MBS.
        /// </summary>
        /// <value>
        /// The video bit rate MBS.
        /// </value>
        public double VideoBitRateMbs { get; set; }

        /// <summary>
        /// Gets or sets the video duration.
        /// </summary>
        /// <value>
        /// The video duration.
        /// </value>
        public TimeSpan VideoDuration { get; set; }

        /// <summary>
        /// Gets or sets the width of the vide.
        /// </summary>
        /// <value>
        /// The width of the vide.
        /// </value>
        public int VideoWidth { get; set; }

        /// <summary>
        /// Gets or sets the height of the video.
        /// </summary>
        /// <value>
        /// The height of the video.
        /// </value>
        public int VideoHeight { get; set; }

        /// <summary>
        /// Gets or sets the video fps.
        /// </summary>
        /// <value>
        /// The video fps.
        /// </value>
        public double VideoFps { get; set; }

        /// <summary>
        /// Gets or sets the encode folder.
        /// </summary>
        /// <value>
        /// The encode folder.
        /// </value>
        public string EncodeFolder { get; set; }

        /// <summary>
        /// Gets or sets the encoded size.
        /// </summary>
        /// <value>
        /// The encoded size.
        /// </value>
        public long EncodedSize { get; set; }

        /// <summary>
        /// Gets or sets the encode status.
        /// </summary>
        /// <value>
        /// The encode status.
        /// </value>
        public int EncodeStatus { get; set; }

        /// <summary>
        /// Gets or sets the encode progress.
        /// </summary>
        /// <value>
        /// The encode progress.
        /// </value>
        public float EncodeProgress { get; set; }

        /// <summary>
        /// Gets or sets the encode error.
        /// </summary>
        /// <value>
        /// The encode error.
        /// </value>
        public string EncodeError { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [encode completed].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [encode completed]; otherwise, <c>false</c>.
        /// </value>
        public bool EncodeCompleted { get; set; }

        /// <summary>
        /// Gets or sets the upload status.
        /// </summary>
        /// <value>
        /// The upload status.
        /// </value>
        public int UploadStatus { get; set; }

        /// <summary>
        /// Gets or sets the upload progress.
        /// </summary>
        /// <value>
        /// The upload progress.
        /// </value>
        public float UploadProgress { get; set; }

        /// <summary>
        /// Gets or sets the upload error.
        /// </summary>
        /// <value>
        /// The upload error.
        /// </value>
        public string UploadError { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [upload completed].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [upload completed]; otherwise, <c>false</c>.
        /// </value>
        public bool UploadCompleted { get; set; }

        /// <summary>
        /// Gets or sets the created.
        /// </summary>
        /// <value>
        /// The created.
        /// </value>
        public DateTime Created { get; set; }

        /// <summary>
        /// Gets or sets the last status updated.
        /// </summary>
        /// <value>
        /// The last status updated.
        /// </value>
        public DateTime LastStatusUpdated { get; set; }

        /// <summary>
        /// Gets or sets the game identifier.
        /// </summary>
        /// <value>
        /// The game identifier.
        /// </value>
        [Obsolete("Legacy DB only.", true)]
        public string GameId
        {
            // Returns null unless the entity is a game, so reading this on a record tied to
            // another entity type never yields its EntityId.
            get { return EntityType == AggregateRootType.Game ? EntityId : null; }
            // Setting this always retypes the record as a game, overwriting any earlier
            // EntityType; setting null still marks it as a game with no id.
            set
            {
                // EntityId is written before EntityType; both must change together or the getter
                // above would see a mismatched pair.
                EntityId = value;
                EntityType = AggregateRootType.Game;
            }
        }

        /// <summary>
        /// Gets or sets the entity identifier.
        /// </summary>
        /// <value>
        /// The entity identifier.
        /// </value>
        public string EntityId { get; set; }

        /// <summary>
        /// Gets or sets the type of the entity.
        /// </summary>
        /// <value>
        /// The type of the entity.
        /// </value>
        public AggregateRootType EntityType { get; set; }

        /// <summary>
        /// Gets or sets the size of the original.
        /// </summary>
        /// <value>
        /// The size of the original.
        /// </value>
        public long OriginalSize { get; set; }

        /// <summary>
        /// Gets or sets the server folder.
        /// </summary>
        /// <value>
        /// The server folder.
        /// </value>
        public string ServerFolder { get; set; }

        /// <summary>
        /// Gets or sets the order in angle.
        /// </summary>
        /// <value>
        /// The order in angle.
        /// </value>
        public int OrderInAngle { get; set; }

        /// <summary>
        /// Gets or sets the queue order.
        /// </summary>
        /// <value>
        /// The queue order.
        /// </value>
        public int? QueueOrder { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [marked for upload job].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [marked for upload job]; otherwise, <c>false</c>.
        /// </value>
        public bool MarkedForUploadJob { get; set; }

        /// <summary>
        /// Gets or sets the upload job unique identifier.
        /// </summary>
        /// <value>
        /// The upload job unique identifier.
        /// </value>
        public uint UploadJobId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is archived.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is archived; otherwise, <c>false</c>.
        /// </value>
        public bool IsArchived { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [marked for save to cloud].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [marked for save to cloud]; otherwise, <c>false</c>.
        /// </value>
        public bool MarkedForSaveToCloud { get; set; }

        /// <summary>
        /// Gets or sets the name of the stream.
        /// </summary>
        /// <value>
        /// The name of the stream.
        /// </value>
        public string StreamName { get; set; }

        /// <summary>
        /// Gets or sets the stream source.
        /// </summary>
        /// <value>
        /// The stream source.
        /// </value>
        public string StreamSource { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [enable audio].
        /// </summary>
        /// <value>
        /// <c>true</c> if [enable audio]; otherwise, <c>false</c>.
        /// </value>
        public bool EnableAudio { get; set; }

        /// <summary>
        /// Gets or sets the type of the stream.
        /// </summary>
        /// <value>
        /// The type of the stream.
        /// </value>
        public int StreamType { get; set; }

        /// <summary>
        /// Gets or sets the transmux folder.
        /// </summary>
        /// <value>
        /// The transmux folder.
        /// </value>
        public string TransmuxFolder { get; set; }

        /// <summary>
        /// Gets or sets the size of the transmux.
        /// </summary>
        /// <value>
        /// The size of the transmux.
        /// </value>
        public long TransmuxSize { get; set; }

        /// <summary>
        /// Gets or sets the mongo asset id.
        /// </summary>
        /// <value>
        /// The mongo asset id.
        /// </value>
        public string MongoAssetId { get; set; }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        public override string ToString()
        {
            // A file name wins over stream data, so a record holding both is described as a file.
            if (!string.IsNullOrEmpty(FileName))
            {
                return $"Video File {FileName}, {AssetId}";
            }
            // Only a positive StreamType marks the record as a stream here; zero or negative falls
            // through to the bare asset id.
            if (StreamType > 0)
            {
                return $"Video Stream {StreamName}, {AssetId}, Stream Type {StreamType}";
            }

            // May return null when AssetId is unset and neither file nor stream details apply.
            return AssetId;
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <returns></returns>
        public string GetName()
        {
            // Unlike ToString, the stream name is used whenever it is non-empty, regardless of
            // StreamType.
            if (!string.IsNullOrEmpty(FileName)) return FileName;
            if (!string.IsNullOrEmpty(StreamName)) return StreamName;
            // Falls back to AssetId, which may itself be null or empty.
            return AssetId;
        }
    }
}
