/*
 * File entry of an upload job: file and job ids, size, name and original path, with no angle or
 * progress data.
 */
namespace Pelberia.Video.Express.Models
{
    public class UploadJobFile
    {
        public uint UploadFileId { get; set; }
        public uint UploadJobId { get; set; }
        public ulong FileSize { get; set; }
        public string FileName { get; set; }
        public string OriginalPath { get; set; }
    }
}
