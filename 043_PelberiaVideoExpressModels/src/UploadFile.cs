/*
 * One file within an upload, combining all the fields of CreateUploadFile with the progress fields
 * of UpdateUploadFile and a last-updated time.
 */
using System;

namespace Pelberia.Video.Express.Models
{
    public class UploadFile
    {
        public uint Id { get; set; }
        /// <summary>
        /// This UploadId is a uint, the type of Upload.Id, whereas Upload.UploadId is a string.
        /// </summary>
        public uint UploadId { get; set; }
        public uint AngleId { get; set; }
        public uint AngleIndex { get; set; }
        public ulong FileSize { get; set; }
        public string FileName { get; set; }
        public string OriginalPath { get; set; }
        public bool Complete { get; set; }
        public uint Percent { get; set; }
        public ulong ActualSize { get; set; }
        public double Bitrate { get; set; }
        public DateTime LastUpdated { get; set; }

    }
}
