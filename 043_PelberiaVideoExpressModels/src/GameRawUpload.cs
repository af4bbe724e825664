using System;
namespace Pelberia.Video.Express.Models
{
    /// <summary>
    /// Meant to present a UploadJob whose UploadType is Game and UploadSystem is Legacy
    /// as a single uploaded game file instead of all the multiple snippets that composed it.
    /// </summary>
    public class GameRawUpload
    {
        public uint GameId { get; set; }
        public uint UploadJobId { get; set; }
        /// <summary>
        /// Holds the combined upload date for the game file, not per snippet.
        /// </summary>
        public DateTime UploadDate { get; set; }
        public string Quality { get; set; }
        public string Source { get; set; }
        public int TotalFiles { get; set; }
        /// <summary>
        /// Size is given in gigabytes as a double, unlike the byte counts in ulong elsewhere.
        /// </summary>
        public double TotalGB { get; set; }
        public int TotalMP4s { get; set; }
        public int EncoderFiles { get; set; }
        /// <summary>
        /// Angle is a plain string here, not an Angle id.
        /// </summary>
        public string Angle { get; set; }
        public Team Team { get; set; }
    }
}
