/*
 * Describes one encoder file as an API entity. It links the encoder, logger, game, upload job and
 * angle by numeric ids and holds the file's name, length, segment numbers and timing.
 */
using System;

namespace LanvaLix.Operations;

public class EncoderFile : ApiEntity
{
    public uint EncoderIid { get; set; }
    public uint LoggerIid { get; set; }
    public uint GameIid { get; set; }
    public string SourceFileName { get; set; }
    public uint SegmentNumber { get; set; }
    public string Location { get; set; }
    /// <summary>
    /// Duration is a TimeSpan, while EncoderFileDuration is a separate uint, so the two are stored
    /// independently.
    /// </summary>
    public TimeSpan Duration { get; set; }
    public uint EncoderSegmentNo { get; set; }
    public uint UploadJobId { get; set; }
    public byte Recording { get; set; }
    public long EncoderFileId { get; set; }
    public string AssetMongoId { get; set; }
    public string EncoderFileName { get; set; }
    public uint EncoderFileLen { get; set; }
    public uint EncoderFileDuration { get; set; }
    public DateTime LastUpdated { get; set; }
    public string JobId { get; set; }
    public uint UploadAngleId { get; set; }
    public string UploadAngleName { get; set; }
    /// <summary>
    /// OwnerId is nullable, so a file can have no owner id at all.
    /// </summary>
    public uint? OwnerId { get; set; }
    public bool IsAssetUsedForLogging { get; set; }
}
