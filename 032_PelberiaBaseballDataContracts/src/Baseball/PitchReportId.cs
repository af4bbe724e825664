/*
 * Composite key for a pitch report: unsigned ids for league, season, competition, team, game and
 * player, plus Idd and signed Type and Kind values.
 */
using System;

namespace Pelberia.Baseball.DataContracts.Baseball
{
    public class PitchReportId
    {
        public uint Idd { get; set; }
        public uint Leagueid { get; set; }
        public uint Seasonid { get; set; }
        public uint Competitionid { get; set; }
        public uint Teamid { get; set; }
        public uint Gameid { get; set; }
        public uint Playerid { get; set; }
        public int Type { get; set; }
        public int Kind { get; set; }
    }
}
