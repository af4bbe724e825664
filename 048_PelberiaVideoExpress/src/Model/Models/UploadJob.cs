/*
 * In-memory state of one upload: destination, identifiers, a cancellation source, a pause flag,
 * and totals summed from its FileJobs. Each total is recomputed from the file jobs on every read,
 * so nothing is cached.
 */
using Pelberia.Video.Express.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Pelberia.VideoExpress.Model.Models
{
    public class UploadJob
    {
        /// <summary>
        /// A new Guid for each instance, logged as InternalID apart from UploadJobID.
        /// </summary>
        public Guid InternalID { get; set; } = Guid.NewGuid();

        public UploadSystem UploadSystem { get; set; }
        public DateTime StartTime { get; set; }
        public string LeagueName { get; set; }
        public UploadDestination UploadDestination { get; set; }
        public int UploadJobID { get; set; }
        public string UploadId { get; set; }
        public int GameID { get; set; }
        public List<UploadStats> Stats { get; set; }
        public List<UploadFileJob> FileJobs { get; set; } = new List<UploadFileJob>();
        public int AngleId { get; set; }

        public bool Paused { get; set; }
        public CancellationTokenSource CancellationTokenSource { get; set; } = new CancellationTokenSource();

        public bool RipFiles { get; set; }

        /// <summary>
        /// Integer percent, truncated; with no files or zero size it is 0.
        /// </summary>
        public int PercentRipped => BytesFileSize == 0 ? 0 : (int)(BytesRipped / (double)BytesFileSize * 100d);
        /// <summary>
        /// Truncated, so 1,999 of 2,000 bytes gives 99.
        /// </summary>
        public int PercentUploaded => BytesFileSize == 0 ? 0 : (int)(BytesUploadedTotal / (double)BytesFileSize * 100d);

        public long BytesFileSize => FileJobs.Sum(j => j.BytesFileSize);
        public long BytesRipped => FileJobs.Sum(j => j.BytesRipped);
        /// <summary>
        /// With no FileJobs, Any is false, so RipComplete and UploadComplete are both true for an
        /// empty job.
        /// </summary>
        public bool RipComplete => !FileJobs.Any(fj => !fj.RipComplete);
        public long BytesUploadedSession => FileJobs.Sum(j => j.BytesUploadedSession);
        public long BytesUploadedTotal => FileJobs.Sum(j => j.BytesUploadedTotal);
        public bool UploadComplete => !FileJobs.Any(f => !f.UploadComplete);
        /// <summary>
        /// Session bytes in megabits over seconds since StartTime, the same formula UploadFileJob
        /// uses for one file.
        /// </summary>
        public double Mbps => BytesUploadedSession / 1_000_000d * 8d / (DateTime.Now - StartTime).TotalSeconds;
    }
}
