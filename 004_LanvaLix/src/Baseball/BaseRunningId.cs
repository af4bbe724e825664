/*
 * Numeric key for a base-running report: unsigned ids for the row, league, season, competition,
 * team, game and player, plus int codes for base type, steal type, runner hold and tag attempt.
 */
namespace LanvaLix.Baseball
{
    public class BaseRunningId
    {
        public uint Idd { get; set; }

        public uint Leagueid { get; set; }

        public uint Seasonid { get; set; }

        public uint Competitionid { get; set; }

        public uint Teamid { get; set; }

        public uint Gameid { get; set; }

        public uint Playerid { get; set; }

        public int BaseType { get; set; }

        public int StealType { get; set; }

        public int RunnerHold { get; set; }

        public int TagAttempt { get; set; }
    }
}
