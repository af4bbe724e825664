namespace LanvaLix.Assets
{
    /// <summary>
    /// A user-uploaded file attached to an entity of the given EntityType.
    /// </summary>
    public class EntityFile : ApiEntity
    {
        public string EntityId { get; set; }
        public EntityType EntityType { get; set; }

        /// <summary>
        ///     File name sent by the user
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        ///     Original file extension
        /// </summary>
        public string FileType { get; set; }

        /// <summary>
        ///     Size in bytes
        /// </summary>
        public ulong FileSize { get; set; }

        /// <summary>
        ///     Deterministic file name used to store the file
        /// </summary>
        public string StorageName { get; set; }

        /// <summary>
        ///     Collection of video server virtual paths where the app can fetch the file following the priority order
        /// </summary>
        public string VirtualPath { get; set; }

        /// <summary>
        ///     Path within the video server
        /// </summary>
        public string AssetsPath { get; set; }

        /// <summary>
        /// UploadError keeps the last failure even if a later status differs.
        /// </summary>
        public UploadStatus UploadStatus { get; set; }

        /// <summary>
        ///     Most recent upload error
        /// </summary>
        public string UploadError { get; set; }
    }
}
