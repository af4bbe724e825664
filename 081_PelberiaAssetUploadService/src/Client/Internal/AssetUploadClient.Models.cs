/*
 * Plain data classes describing an upload: one asset-level model that holds lists of individual
 * files and directory scans, each with a destination path.
 */
using System.Collections.Generic;
using System.IO;
using Pelberia.Asset.UploadService.Models.V3;

namespace Pelberia.Asset.UploadService.Client.Internal
{
    class AssetUploadModel
    {
        public UploadType UploadType { get; set; }
        public string UploadId { get; set; }
        public string AssetId { get; set; }
        public bool IsLive { get; set; }
        /// <summary>
        /// Starts as an empty dictionary, but the setter lets a caller replace it, including with
        /// null.
        /// </summary>
        public Dictionary<string, string> Metadata { get; set; } = new Dictionary<string, string>();
        /// <summary>
        /// Get-only and pre-created, so callers add entries rather than assign a new list; this
        /// holds for Directories too.
        /// </summary>
        public List<FileUploadModel> Files { get; } = new List<FileUploadModel>();
        public List<DirectoryUploadModel> Directories { get; } = new List<DirectoryUploadModel>();
    }

    class FileUploadModel
    {
        public string SourceFilename { get; set; }
        public string DestinationRelativePath { get; set; }
    }

    class DirectoryUploadModel
    {
        public string SourcePath { get; set; }
        public string SearchPattern { get; set; }
        /// <summary>
        /// Controls whether the directory scan covers only the top directory or includes
        /// subdirectories.
        /// </summary>
        public SearchOption SearchOption { get; set; }
        public string DestinationRelativePath { get; set; }
        public bool IsLive { get; set; }
    }
}
