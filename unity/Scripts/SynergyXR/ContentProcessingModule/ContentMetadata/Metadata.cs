using SynergyXR.ContentProcessingModule.Types;

namespace SynergyXR.ContentProcessingModule.ContentMetadata
{
    /// <summary>
    /// What the processing module measured of one content file, kept beside it as its ".metadata"
    /// file. Version -1 marks metadata made up from the file's listing alone (sizes only).
    /// </summary>
    public class Metadata
    {
        /// <summary>The version this module writes; files below 4 are measured again.</summary>
        public const int CurrentVersion = 4;

        public int Version = CurrentVersion;
        public ContentType ContentType;
        public string ContentName;
        public string MimeType;
        /// <summary>Bytes of the file as stored.</summary>
        public long DownloadSize;
        /// <summary>Estimated bytes the content takes once loaded.</summary>
        public long MemoryUsage;
    }
}
