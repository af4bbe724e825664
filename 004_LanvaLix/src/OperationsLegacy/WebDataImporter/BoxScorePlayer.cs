/*
 * Holds one player's line from an imported box score: game, team and player ids, counting stats,
 * starter flags and a position, all as public fields.
 */
using System;

namespace LanvaLix.OperationsLegacy.WebDataImporter
{
	public class BoxScorePlayer
    {
        public string gameId = "";
        public string teamId = "";
        public string playerId = "";
        public string PlayerName = "";

        public int iTimePlayed;
        
        public int iTwoPtsMade;
        public int iTwoPtsAttempted;
        public int iThreePtsMade;
        public int iThreePtsAttempted;
        public int iFreeThrowsMade;
        public int iFreeThrowsAttempted;
        public int iOffReb;
        public int iDefReb;
        public int iAssists;
        public int iBlocks;
        public int iFouls;
        public int iSteals;
        public int iTurnovers;
        public int iPoints;
        public bool bStarter;
        public string importId = "";
        /// <summary>
        /// Starts at 100 rather than 0; FetchError uses the same default.
        /// </summary>
        public int iPlayerNumber = 100;

        public DateTime dtDate;

        public enum Position
        {
            Center,
            Forward,
            Guard,
            Unknown
        }

        /// <summary>
        /// An unset field reads as Center, the enum's zero value, not Unknown.
        /// </summary>
        public Position position;
        public bool bStarter2;
        public bool bStarter3;
        public bool bStarter4;
        /// <summary>
        /// Unlike the string fields above, this one has no initializer and starts as null.
        /// </summary>
        public string sTeamName;
    }
}
