using System;

namespace LanvaLix.Operations
{
    /// <inheritdoc />
    public class UploadJobFile
    {
        /// <summary> The internal id of the file.</summary>
        public uint Iid { get; set; }

        /// <summary> Flag indicating this file is deleted.</summary>
        public bool IsDeleted { get; set; }

        /// <summary>Date and time when the file was updated in the system last.</summary>
        public System.DateTime Updated{ get; set; }

        /// <summary> The name of the media file.</summary>
        public string FileName { get; set; }

        /// <summary> The type of the uploaded file- a flag saying what type of upload is in the file.</summary>
        public UploadFileType FileType { get; set; }
        
        /// <summary> The upload angle.</summary>
        public uint UploadAngle { get; set; }
        
        /// <summary> The bytes uploaded so far.</summary>
        public ulong BytesUploaded { get; set; }
        
        /// <summary> The total bytes that will be uploaded.</summary>
        public ulong BytesTotal { get; set; }
        
        /// <summary> The width of the video in the upload file.</summary>
        public uint? VideoWidth { get; set; }

        /// <summary> The height of the video in the upload file.</summary>
        public uint? VideoHeight { get; set; }

        /// <summary> The length of the media in the upload file.</summary>
        public double? VideoLength { get; set; }

        /// <summary> The format of the video in the upload file.</summary>
        public string VideoFormat { get; set; }

        /// <summary> The asset id to merge / replace the asset with.</summary>
        public string AliasAssetId { get; set; }
    }
}
