/*
 * Base-running report row: the situation grids from BaseRunningReportData, the numeric
 * BaseRunningId key, league, season, competition, team, game and player references, and typed
 * base, steal, hold and tag values matching the key's int codes.
 */
using LanvaLix.Sport;

namespace LanvaLix.Baseball
{
    public class BaseRunningReport : BaseRunningReportData
    {
        public BaseRunningId Id { get; set; }

        public MonikerRef League { get; set; }

        public BasicMonikerRef Season { get; set; }

        public BasicMonikerRef Competition { get; set; }

        public MonikerRef Team { get; set; }

        public GameRef Game { get; set; }

        public BasicMonikerRef Player { get; set; }

        public BaseType BaseType { get; set; }

        public StealType StealType { get; set; }

        public RunnerHold RunnerHold { get; set; }

        public TagAttempt TagAttempt { get; set; }
    }
}
