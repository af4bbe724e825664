namespace Pelberia.VideoExpress.Model.Models
{
    /// <summary>
    /// The signed-in user and the permission flags that control what they may upload and download.
    /// </summary>
    public class UserModel : BaseModel
    {
        public bool IsAuthenticated { get; set; }

        public string Username { get; set; }

        public string Token { get; set; }

        public int CustomerID { get; set; }

        public int PermissionGroupID { get; set; }

        public bool FilmExchangePermission { get; set; }

        //This was introduced after the role based authorization work for FilmExchange permission

        public bool Pelberia360Permission { get; set; }

        public bool HQDownloadPermission { get; set; }

        /// <summary>
        /// A list of InviteIDs (Create Access Group IDs) that this user is 
        /// allowed to do select games from. If EXIST(GameSelectionPermission) 
        /// is true this list is ignored.
        /// </summary>
        public uint[] FilmExchangeInviteIDs { get; set; }

        /// <summary>
        /// Flag for selecting any game from any team in any League
        /// </summary>
        public bool FilmExchangeAllGames { get; set; }

        /// <summary>
        /// Flag for selecting games from any team within their League
        /// </summary>
        public bool FilmExchangeGameSelectionPermission { get; set; }

        /// <summary>
        /// F or T to allow or disallow users to download games.
        /// </summary>
        public bool FilmExchangeDownload { get; set; }

        public bool VEHighQualityUploads { get; set; }

        public int CustomerTeamID { get; set; }

        /// <summary>
        /// Flag for a user being able to navigate between AFE and PFE, whereby there
        /// is no concept of CustomerTeam, having only permission to upload/download 
        /// any game.
        /// </summary>
        public bool FilmExchangeAnyGameSelectionPermission { get; set; }

        /// <summary>
        /// Flag for if upload of non game time content is allowed, e.g. training sessions, autograph sessions etc.
        /// </summary>
        public bool NonGameUploads { get; set; }

        /// <summary>
        /// Flag for if this user should see the live streaming download controls.
        /// </summary>
        public bool LiveDownloads { get; set; }

        public int CustomerLeagueID { get; set; }
    }
}
