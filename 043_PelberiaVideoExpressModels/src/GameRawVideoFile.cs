namespace Pelberia.Video.Express.Models
{
    /// <summary>
    /// Meant to present a legacy UploadFile file as raw game video file.
    /// </summary>
    public class GameRawVideoFile
    {
        public uint UploadFileId { get; set; }
        public uint UploadJobId { get; set; }
        /// <summary>
        /// AngleId and AngleIndex mirror the same pair on UploadFile.
        /// </summary>
        public uint AngleId { get; set; }
        public uint AngleIndex { get; set; }
        public string FileName { get; set; }
        public int FileProgressPercent { get; set; }
        public bool TvSource { get; set; }
    }
}
