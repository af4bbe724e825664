/*
 * Upload job record: a numeric Id and a separate string UploadId, owner and game, upload system,
 * dates, display names, angles, paths, bitrate and status flags.
 */
using System;

namespace Pelberia.Video.Express.Models
{
    public class Upload
    {
        public uint Id { get; set; }
        public uint CustomerId { get; set; }
        public uint GameId { get; set; }
        public UploadSystem UploadSystem { get; set; }
        /// <summary>
        /// Same name and type as UpdateUpload.UploadId, unlike the numeric Id above.
        /// </summary>
        public string UploadId { get; set; }
        public DateTime StartDate { get; set; }
        /// <summary>
        /// Nullable, unlike StartDate, GameDate and LastStatusUpdate, which hold DateTime.MinValue
        /// when never set.
        /// </summary>
        public DateTime? EndDate { get; set; }
        public DateTime GameDate { get; set; }
        public DateTime LastStatusUpdate { get; set; }
        public string LeagueName { get; set; }
        public string GameName { get; set; }
        public string Angles { get; set; }
        public string Path { get; set; }
        public string Destination { get; set; }
        public double Bitrate { get; set; }
        public bool IsComplete { get; set; }
        public bool IsVideo { get; set; }
        public bool RipFiles { get; set; }
    }
}
