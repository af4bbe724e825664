/*
 * Speed sample for an upload, recording concurrency, start, bytes and flags; Mbps starts at -1
 * until it is assigned.
 */
using System;

namespace Pelberia.VideoExpress.Model.Models
{
    public class UploadStats
    {
        public int ConcurrentUploads { get; set; }
        public DateTime StartTime { get; set; }
        public double Mbps { get; set; } = -1.0d;
        public long BytesUploaded { get; set; }
        public bool Checked { get; set; }
        public bool Active { get; set; }
    }
}
