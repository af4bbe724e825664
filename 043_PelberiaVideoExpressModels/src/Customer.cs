/*
 * Profile of a customer: user, customer, team and league ids, a sport, boolean feature and
 * permission flags, and lists of invite ids, scopes, sports and camera angles.
 */
using System.Collections.Generic;

namespace Pelberia.Video.Express.Models
{
    public class Customer
    {
        /// <summary>
        /// UserId is a string, while the other ids on this type are uint.
        /// </summary>
        public string UserId { get; set; }
        public uint CustomerId { get; set; }
        public uint CustomerTeamId { get; set; }
        public uint CustomerLeagueId { get; set; }
        public string CustomerEMail { get; set; }
        public uint SportId { get; set; }
        /// <summary>
        /// Nullable, so null (no limit supplied) is distinct from a limit of 0.
        /// </summary>
        public int? MaxCameraAngles { get; set; }
        public bool IsExternalCustomer { get; set; }
        public bool FilmExchangeAllGames { get; set; }
        public bool FilmExchangeDownload { get; set; }
        public bool NonGameUploads { get; set; }
        public bool LiveDownloads { get; set; }
        public bool VEHighQualityUploads { get; set; }
        public uint PermissionGroupId { get; set; }
        public bool FilmExchangePermission { get; set; }
        public bool FilmExchangeGameSelectionPermission { get; set; }
        public bool FilmExchangeAnyGameSelectionPermission { get; set; }
        public bool Pelberia360Permission { get; set; }
        public bool HQDownloadPermission { get; set; }
        /// <summary>
        /// Holds invite ids only, not FilmExchangeInvite objects.
        /// </summary>
        public List<uint> FilmExchangeInvites { get; set; }
        public List<string> Scopes { get; set; }
        public List<uint> Sports { get; set; }
        /// <summary>
        /// Angle.SportId is int while SportId here is uint, so comparing them in C# widens both to
        /// long.
        /// </summary>
        public List<Angle> Angles { get; set; }
    }
}
