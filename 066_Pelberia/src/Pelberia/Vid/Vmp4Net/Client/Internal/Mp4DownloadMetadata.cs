/*
 * Holds the per-download record that the manager writes as metadata.json in a download's temp
 * directory and reads back when restoring.
 */
namespace Pelberia.Vid.Vmp4Net.Client.Internal
{
    internal class Mp4DownloadMetadata
    {
        public string Version { get; set; }
        public string Filename { get; set; }
        public long Size { get; set; }
        public string ClipUrl { get; set; }
        public string StatusFilename { get; set; }
        public string IndexFilename { get; set; }

        /// <summary>
        /// Size must be positive and every string non-empty, so a JSON file missing any field fails
        /// here.
        /// </summary>
        public bool IsValid()
        {
            return Size > 0 && !string.IsNullOrEmpty(Version) && !string.IsNullOrEmpty(Filename) &&
                   !string.IsNullOrEmpty(ClipUrl) && !string.IsNullOrEmpty(StatusFilename) &&
                   !string.IsNullOrEmpty(IndexFilename);
        }
    }
}
