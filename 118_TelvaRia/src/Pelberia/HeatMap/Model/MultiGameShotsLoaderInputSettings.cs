/*
 * Holds the parameters for loading shots across several games: game IDs, team, league, season tag,
 * court name, game subtype, offense flag and a page count that defaults to 30.
 */
namespace Pelberia.HeatMap.Model
{
    public class MultiGameShotsLoaderInputSettings
    {
        #region Public properties

        public uint[] GameIDs { get; set; }
        public uint iPlayersTeamID { get; set; }
        public uint iLeagueID { get; set; }
        public uint iSeasonTagID { get; set; }
        public string strCourtName { get; set; }
        public uint iGameSubTypeID { get; set; }
        public bool iOffense { get; set; }

        public int LoadPageCount { get; set; } = 30;

        #endregion
    }
}
