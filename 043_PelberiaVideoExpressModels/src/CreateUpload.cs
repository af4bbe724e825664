/*
 * Request body that starts an upload: its type, the upload system, an optional game and quality
 * and source switches.
 */
namespace Pelberia.Video.Express.Models
{
    public enum UploadType
    {
        /// <summary>
        /// BoxScoreOrPlayByPlay is 0, so an unset UploadType reads as this member.
        /// </summary>
        BoxScoreOrPlayByPlay,
        Game,
        NonGame,
        Roster,
    }

    public enum UploadSystem
    {
        Legacy,
        UploadService,
        /// <summary>
        /// Uploader shares value 1 with UploadService, so either name parses to the same member.
        /// </summary>
        Uploader = UploadService,
    }

    public class CreateUpload
    {
        public UploadType UploadType { get; set; }
        public UploadSystem UploadSystem { get; set; }
        /// <summary>
        /// Nullable, so null (no game given) is distinct from game id 0.
        /// </summary>
        public uint? GameId { get; set; }
        public bool HighQuality { get; set; }
        public bool TvSource { get; set; }
        public bool Rip { get; set; }
        public string Name { get; set; }
        public string Comment { get; set; }
        public string Version { get; set; }
    }
}
