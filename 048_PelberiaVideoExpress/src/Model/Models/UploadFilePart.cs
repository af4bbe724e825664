/*
 * One byte range of a file for a part upload; ReadChunk reads Length bytes starting at Start from
 * the ripped file.
 */
using Pelberia.VideoExpress.Model.Models.Attributes;
using System;

namespace Pelberia.VideoExpress.Model.Models
{
    public class UploadFilePart
    {
        [DataColumnName("Index")]
        public int Index { get; set; }
        [DataColumnName("ETag")]
        public string ETag { get; set; }
        [DataColumnName("Start")]
        public long Start { get; set; }
        [DataColumnName("Length")]
        public long Length { get; set; }
        [DataColumnName("Url")]
        public string Url { get; set; }
    }
}
