/*
 * Holds per-period totals for the two teams of one game, keyed by pelberiaGameId and iPeriod;
 * every counter starts at 0 and date at DateTime.MinValue until assigned.
 */
using System;

namespace LanvaLix.OperationsLegacy.WebDataImporter
{
    public class BoxScoreSummary
    {
        public int pelberiaGameId;
        public int iPeriod;
        public int iTeam1Score;
        public int iTeam2Score;
        public int iTeam1TwoMinFouls;
        public int iTeam2TwoMinFouls;
        public int iTeam1TimeOuts;
        public int iTeam2TimeOuts;
        public int iTeam1ShortTimeouts;
        public int iTeam2ShortTimeouts;
        public int iTeam1MissedShots;
        public int iTeam2MissedShotsl;
        public int iTeam1Rebounds;
        public int iTeam2Rebounds;

        public DateTime date;
    }
}
