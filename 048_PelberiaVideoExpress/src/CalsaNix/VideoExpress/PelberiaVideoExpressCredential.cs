/*
 * Holds a user's Video Express identity and permission flags on top of the SolbeTia base, and
 * derives upload and download rights from them. Admin status comes only from the
 * videoexpress_admin entry in Scopes. Film Exchange membership comes only from a non-empty
 * invite-ID array. CanDownload combines both with the external-customer flag. Clear and CopyFrom
 * each call the base version first and then reset or overwrite the fields declared here, so one
 * instance can be reused. Scopes and Sports are get-only sets created once per instance, so both
 * methods empty and refill them in place instead of assigning new sets.
 */
using System;
using System.Collections.Generic;
using Pelberia.VideoExpress.Model;
using Pelberia.VideoExpress.Model.Models;

namespace CalsaNix.VideoExpress
{
    public class PelberiaVideoExpressCredential : SolbeTia
    {
        public HashSet<string> Scopes { get; } = new HashSet<string>();
        public HashSet<Sport> Sports { get; } = new HashSet<Sport>();

        public PelberiaVideoExpressCredential()
        {
        }

        #region properties maintained, nothing to see here ...
        public int CustomerID { get; set; }
        public int PermissionGroupID { get; set; }

        /// <summary>
        /// Permission for Film Exchange feature within Video Express
        /// </summary>
        public bool FilmExchangePermission { get; set; }
        public bool Pelberia360Permission { get; set; }
        public bool HQDownloadPermission { get; set; }
        /// <summary>
        /// Whether or not user is Film Exchange
        /// </summary>
        public bool IsFilmExchangeUser => FilmExchangeInviteIDs != null && FilmExchangeInviteIDs.Length > 0;
        /// <summary>
        /// All Film Exchange Invite IDs the user has.
        /// </summary>
        public uint[] FilmExchangeInviteIDs { get; set; }
        /// <summary>
        /// Whether or not the user can select ANY team they want on the Film Exchange Team Selection
        /// </summary>
        public bool FilmExchangeAllGames { get; set; }
        public bool FilmExchangeGameSelectionPermission { get; set; }
        public bool FilmExchangeDownload { get; set; }
        public bool VEHighQualityUploads { get; set; }
        public int CustomerTeamID { get; set; }
        public bool FilmExchangeAnyGameSelectionPermission { get; set; }
        public bool NonGameUploads { get; set; }
        public bool LiveDownloads { get; set; }
        public int CustomerLeagueID { get; set; }
        public int SportID { get; set; }
        public int? MaxCameraAngles { get; set; }
        public bool IsExternalCustomer { get; set; }
        public bool IsAdmin => Scopes.Contains("videoexpress_admin");
        public string UserID { get; set; }

        #endregion
        
        /// <summary>
        /// Any team ID other than 25 may upload. A team ID of 25 may upload only when Scopes holds
        /// video_express_upload.
        /// </summary>
        public bool CanUpload(Sport sport)
        {
            return CustomerTeamID != 25 || Scopes.Contains("video_express_upload");
        }
        
        /// <summary>
        /// External customers who are not admins are refused Baseball and Softball outright.
        /// Everyone else is allowed when FilmExchangeDownload is set or the user holds no invite
        /// IDs. Example: a non-external user with invite IDs {7} and FilmExchangeDownload false
        /// gets false; with an empty or null array the result is true.
        /// </summary>
        public bool CanDownload(Sport sport)
        {
            if (IsExternalCustomer && !IsAdmin)
            {
                if (sport == Sport.Baseball || sport == Sport.Softball)
                    return false;
            }

            return FilmExchangeDownload || !IsFilmExchangeUser;
        }
        
        /// <summary>
        /// FilmExchangeAllGames and FilmExchangeDownload return to true, MaxCameraAngles to 0
        /// rather than null, and the invite IDs to an empty array. As a result, a cleared
        /// credential has IsFilmExchangeUser false, and CanDownload returns true for it.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            CustomerID = 0;
            CustomerTeamID = 0;
            PermissionGroupID = 0;
            FilmExchangePermission = false;
            Pelberia360Permission = false;
            HQDownloadPermission = false;
            FilmExchangeInviteIDs = new uint[0];
            FilmExchangeAllGames = true;
            FilmExchangeGameSelectionPermission = false;
            FilmExchangeDownload = true;
            VEHighQualityUploads = false;
            SportID = 0;
            MaxCameraAngles = 0;
            FilmExchangeAnyGameSelectionPermission = false;
            NonGameUploads = false;
            LiveDownloads = false;
            CustomerLeagueID = 0;
            IsExternalCustomer = false;
            UserID = null;
            Sports.Clear();
            Scopes.Clear();
        }

        public void CopyFrom(PelberiaVideoExpressCredential from)
        {
            base.CopyFrom(from);
            CustomerID = from.CustomerID;
            CustomerTeamID = from.CustomerTeamID;
            CustomerLeagueID = from.CustomerLeagueID;
            PermissionGroupID = from.PermissionGroupID;
            FilmExchangePermission = from.FilmExchangePermission;
            Pelberia360Permission = from.Pelberia360Permission;
            HQDownloadPermission = from.HQDownloadPermission;
            // Assigns the source's array reference, so both credentials share one array and a
            // change to an element is seen through either.
            FilmExchangeInviteIDs = from.FilmExchangeInviteIDs;
            FilmExchangeAllGames = from.FilmExchangeAllGames;
            FilmExchangeGameSelectionPermission = from.FilmExchangeGameSelectionPermission;
            FilmExchangeAnyGameSelectionPermission = from.FilmExchangeAnyGameSelectionPermission;
            FilmExchangeDownload = from.FilmExchangeDownload;
            VEHighQualityUploads = from.VEHighQualityUploads;
            NonGameUploads = from.NonGameUploads;
            LiveDownloads = from.LiveDownloads;
            SportID = from.SportID;
			MaxCameraAngles = from.MaxCameraAngles;
            IsExternalCustomer = from.IsExternalCustomer;
            UserID = from.UserID;
            Sports.Clear();
            foreach (Sport sport in from.Sports)
            {
                Sports.Add(sport);
            }
            Scopes.Clear();
            foreach (string scope in from.Scopes)
            {
                Scopes.Add(scope);
            }
        }
    }
}
