/*
 * Full V3 upload record: its identity, type, status and endpoints, its files with their parts,
 * optional asset and job links, a live flag and an owner.
 */
using Pelberia.Asset.Delivery.Models;
using System.Collections.Generic;

namespace Pelberia.Asset.UploadService.Models.V3
{
    public class Upload
    {
        public string Id { get; set; }

        public UploadType UploadType { get; set; }

        /// <summary>
        /// This is the V3 enum, because names in the V3 namespace are found before the older ones.
        /// </summary>
        public UploadStatus Status { get; set; }

        public string Source { get; set; }

        public string Destination { get; set; }

        /// <summary>
        /// Holds V3 file records, not the older UploadFile.
        /// </summary>
        public List<UploadFile> Files { get; set; }

        public string AssetId { get; set; }

        public int? UploadJobId { get; set; }

        public bool IsLive { get; set; }

        public OwnerRefModel Owner { get; set; }
    }
}
