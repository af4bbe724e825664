namespace LanvaLix.Shared.Operations.Uploads
{
    /// <summary>
    /// Request to move video upload files to another game.
    /// </summary>
    public class MoveVideoUploadsFilesRequest
    {
        /// <summary>
        /// Video uploads file Ids to be moved to a different game.
        /// </summary>
        public uint[] VideoUploadsFileIds { get; set; }
        /// <summary>
        /// The destination game iid where the files will be moved
        /// </summary>
        public uint GameIid { get; set; }
    }
}
