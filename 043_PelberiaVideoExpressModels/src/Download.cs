/*
 * Describes a download job: owner, game, optional upload job, type and status, start and end
 * dates, and display fields such as league and game names.
 */
using System;
namespace Pelberia.Video.Express.Models
{
    public enum DownloadStatus
    {
        Unknown,
        Scheduled,
        Loading,
        Complete,
        /// <summary>
        /// Done aliases Complete, so both are 3; Cancelled has no explicit value and follows Done,
        /// so it takes 3 + 1 = 4 and is not a duplicate.
        /// </summary>
        Done = Complete,
        Cancelled
    }

    public class Download
    {
        public uint Id { get; set; }
        public uint CustomerId { get; set; }
        public uint GameId { get; set; }
        public uint? UploadJobId { get; set; }
        public DownloadType Type { get; set; }
        public DownloadStatus Status { get; set; }
        public DateTime StartDate { get; set; }
        /// <summary>
        /// Nullable, so a job can lack an end date, while StartDate always holds a value
        /// (DateTime.MinValue if never set).
        /// </summary>
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// Type and TypeName are set separately; nothing here derives one from the other.
        /// </summary>
        public string TypeName { get; set; }
        public string LeagueName { get; set; }
        public string GameName { get; set; }
        public DateTime GameDate { get; set; }
        public string Profile { get; set; }
        public string Destination { get; set; }
        public double Bitrate { get; set; }
        public string Angles { get; set; }
        public bool IsVideo { get; set; }
    }
}
