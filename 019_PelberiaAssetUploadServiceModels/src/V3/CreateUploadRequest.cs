/*
 * Opens a V3 upload with its type, source, destination, optional asset and job links, and live
 * flag.
 */
namespace Pelberia.Asset.UploadService.Models.V3
{
    public class CreateUploadRequest
    {
        /// <summary>
        /// When left unset, this is Unknown, the enum's zero value.
        /// </summary>
        public UploadType UploadType { get; set; }

        public string Source { get; set; }

        public string Destination { get; set; }

        public string AssetId { get; set; }

        public int? UploadJobId { get; set; }

        public bool IsLive { get; set; }
    }
}
