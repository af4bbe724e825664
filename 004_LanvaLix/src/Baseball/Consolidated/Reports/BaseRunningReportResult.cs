/*
 * Report row for base running: the values inherited from LanvaLix.Baseball.BaseRunningReportData
 * plus the keys the row is grouped by, from league and season down to game and player.
 */
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Sport;

namespace LanvaLix.Baseball.Consolidated.Reports
{
    public class BaseRunningReportResult : LanvaLix.Baseball.BaseRunningReportData
    {
        public BaseRunningId Id { get; set; }
        public LeagueRef League { get; set; }
        public BasicMonikerRef Season { get; set; }
        public CompetitionRef Competition { get; set; }
        public MonikerRef Team { get; set; }
        public GameRef Game { get; set; }
        public BasicMonikerRef Player { get; set; }
        /// <summary>
        /// BaseType is a RunnerLocation, the same type RunnerMovement uses for its start and end
        /// bases.
        /// </summary>
        public RunnerLocation BaseType { get; set; }
        public StealType StealType { get; set; }
        public RunnerHold RunnerHold { get; set; }
        public TagAttempt TagAttempt { get; set; }
    }
}
