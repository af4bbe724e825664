/*
 * Holds one report row for a player and team: IDs, game and possession counts, field-goal and
 * three-point attempts and makes, plus-ones, and precomputed rate and rating values. Nothing here
 * is derived or checked. Counts are int or uint and rates are double, each filled in by the code
 * that builds the report.
 */
namespace Pelberia.HeatMap.Model
{
    public class ReportEvent
    {
        public uint iEventID { get; set; }

        public uint iEventGroupID { get; set; }

        public uint iPlayerID { get; set; }

        public uint iTeamID { get; set; }

        public uint iGames { get; set; }

        public string strTitle { get; set; }

        public int iPossessions { get; set; }

        public double dPercentTime { get; set; }

        public int iPoints { get; set; }

        public int FGA { get; set; }

        public int FGM { get; set; }

        public int FGA3 { get; set; }

        public int FGM3 { get; set; }

        public int iPlusOne { get; set; }

        public double dPercent { get; set; }

        public double dRating { get; set; }

        public double dPPP { get; set; }

        public double daFGP { get; set; }

        public double dTOP { get; set; }

        public double dFTP { get; set; }

        public double dSFP { get; set; }

        public double dScoreP { get; set; }

        public double dPlusOneP { get; set; }
    }
}
