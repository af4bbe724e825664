/*
 * Request body that describes a download to create: its kind, the game, an optional upload job and
 * a profile string.
 */
namespace Pelberia.Video.Express.Models
{
    public enum DownloadType
    {
        Unknown,
        GameVideoRaw,
        GameVideoFull,
        NonGame,
        GameData,
        /// <summary>
        /// Each alias shares the value of the member it names, so None equals Unknown (0) and Data
        /// equals GameData (4).
        /// </summary>
        None = Unknown,
        GameRaw = GameVideoRaw,
        GameSegments = GameVideoFull,
        Data = GameData,
    }

    public class CreateDownload
    {
        public DownloadType DownloadType { get; set; }
        public uint GameId { get; set; }
        public uint? UploadJobId { get; set; }
        public string Profile { get; set; }
    }
}
