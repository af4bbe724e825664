/*
 * Describes one file to add to an upload: the angle and its slot index, the declared size, the
 * name and the source path.
 */
namespace Pelberia.Video.Express.Models
{
    public class CreateUploadFile
    {
        public uint AngleId { get; set; }
        public uint AngleIndex { get; set; }
        public ulong FileSize { get; set; }
        public string FileName { get; set; }
        public string OriginalPath { get; set; }
    }
}
