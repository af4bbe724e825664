/*
 * One downloadable file: its URL, its name and a size that may be null when unknown.
 */
namespace Pelberia.Video.Express.Models
{
    public class DownloadFile
    {
        public string Url { get; set; }
        public long? FileSize { get; set; }
        public string FileName { get; set; }
    }
}
