/*
 * Records one import error with the team, player name and idsid it concerns; iPlayerNumber starts
 * at 100, matching BoxScorePlayer.
 */
namespace LanvaLix.OperationsLegacy.WebDataImporter
{
	public class FetchError
    {
        public string error;
        public string teamId;
        public string playerName;
        public string idsid;
        public int iPlayerNumber = 100;
    }
}
