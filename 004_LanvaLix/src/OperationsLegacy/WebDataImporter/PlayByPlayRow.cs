/*
 * Holds one parsed play-by-play event: scores, quarter and clock text, play strings, boolean
 * play-type flags, primary and secondary players, and ordering data. Strings start empty rather
 * than null, numbers at zero and every flag false, so a new row describes no event until fields
 * are set.
 */
namespace LanvaLix.OperationsLegacy.WebDataImporter
{
	public class PlayByPlayRow
    {
        public int iPelberiaID;
        /// <summary>
        /// Despite the i prefix, this field and the player id fields below hold strings.
        /// </summary>
        public string iGameId = "";
        public string teamID = "";
        /// <summary>
        /// This original score pair is kept apart from iHomeScore and iAwayScore below, and nothing
        /// in this class keeps them equal.
        /// </summary>
        public int originalHomeScore;
        public int originalAwayScore;

        public int iHomeScore;
        public int iAwayScore;
        public bool bOfficialTvTimeout;
        public bool b30SecondTimeOut;
        public bool b20SecondTimeOut;
        public bool bFullTimeOut;
        public string quarter = "";

        public bool bHome;
        public bool bInThePaint;
        public bool bFastBreak;
        public bool bMadeShot;
        public string strTeamName = "";

        /// <summary>
        /// play and originalPlay are separate strings, so editing one leaves the other as it was.
        /// </summary>
        public string play = "";
        public string originalPlay = "";
        public string time = "";

        public int iPointsAttempted;
        public int iPoints;
        public bool bFreeThrow;
        public bool bLayup;
        public bool bDunk;

        public string arrString = "";

        public bool bTipIn;
        public bool bTurnover;
        public bool bJumper;
        public bool bLostBall;
        public bool bTravel;
        public bool bJumpBall;
        public bool bTeamRebound;
        public bool bStolen;
        public bool bAssist;
        public bool bBlocked;
        public bool bIllegal;
        public bool bBadPass;
        public bool bPlayerSwap;
        public bool bDefensiveFoul;
        public bool bOffensiveFoul;

        public string iPrimaryPlayerID = "";
        public string iSecondaryPlayerID = "";
        public string strPrimaryPlayerName = "";
        public string strSecondaryPlayerName = "";

        public string strPlayerURL = "";

        public bool bTeamFoul;
        public bool bDefensiveRebound;
        public bool bOffensiveRebound;
        public bool bPersonalFoul;
        public bool bTechincalFoul;
        public bool bSkip;
        public int iLoggerId;
        public bool bTeamPlay;
        public uint iPossessionEventId;
        public bool bLineup;
        public int iOrderNo;
    }
}
