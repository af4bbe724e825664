/*
 * Per-file state inside an upload job: the files involved, the bytes ripped and uploaded, and the
 * percent and speed derived from them. UploadJob sums these counters across its FileJobs, and the
 * extension helpers use the token and RippedFile to wait and to read chunks.
 */
using Pelberia.VideoExpress.Model.Interfaces;
using System;
using System.Threading;

namespace Pelberia.VideoExpress.Model.Models
{
    public class UploadFileJob
    {
        public UploadJob Parent { get; set; }

        public int UploadFileID { get; set; }
        public DateTime StartTime { get; set; }
        public IFile OriginalFile { get; set; }
        public IFile RippedFile { get; set; }
        public IFile SourceFile 
        {
            get
            {
                // Parent must be set; with ripping off the original file is the source, otherwise
                // the ripped one.
                if(!Parent.RipFiles)
                {
                    return OriginalFile;
                }
                return RippedFile;
            }
        }
        public string SafeFileName { get; set; }

        public int AngleId { get; set; }
        private long? _bytesFileSize;
        public long BytesFileSize
        {
            get
            {
                // An assigned size wins, then the ripped file's length, then the original's, then
                // 0; the ripped length is chosen even when Parent.RipFiles is false.
                return _bytesFileSize ?? RippedFile?.Length ?? OriginalFile?.Length ?? 0;
            }
            set
            {
                _bytesFileSize = value;
            }
        }
        public long BytesRipped { get; set; }
        public bool RipComplete { get; set; }
        public long BytesUploadedPreviously { get; set; }
        long _BytesUploadedTotal;
        public long BytesUploadedTotal
        {
            get
            {
                return _BytesUploadedTotal;
            }
            set
            {
                _BytesUploadedTotal = value;
            }
        }
        long _BytesUploadedSession;
        public long BytesUploadedSession
        {
            get
            {
                return _BytesUploadedSession;
            }
            set
            {
                _BytesUploadedSession = value;
            }
        }
        /// <summary>
        /// A zero file size reports 0 percent.
        /// </summary>
        public int PercentUploaded  => BytesFileSize == 0 ? 0 : (int)(BytesUploadedTotal / (double)BytesFileSize * 100d);
        public bool UploadComplete { get; set; }
        public string BaseURL { get; set; }
        public CancellationToken CancellationToken { get; set; }
        /// <summary>
        /// Counts only session bytes, so sizes merged by SetProgress are left out; 12,500,000 bytes
        /// sent 10 s after StartTime gives 10 Mbps.
        /// </summary>
        public double Mbps => BytesUploadedSession / 1_000_000d * 8d / (DateTime.Now - StartTime).TotalSeconds;

        public void AddBytes(long bytesRead)
        {
            // Interlocked.Add makes each addition atomic on the backing field, so parallel part
            // uploads may call this together; the two adds are separate steps.
            System.Threading.Interlocked.Add(ref _BytesUploadedTotal, bytesRead);
            System.Threading.Interlocked.Add(ref _BytesUploadedSession, bytesRead);
        }
    }
}
