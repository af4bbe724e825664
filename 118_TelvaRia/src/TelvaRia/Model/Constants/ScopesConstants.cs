/*
 * Scope names as string constants, one for each feature: custom reports, lineup tracking, the
 * multigame shot chart, play-call lineup analysis, filtration and legacy PCLA access.
 */
namespace TelvaRia.Model.Constants
{
    public class ScopesConstants
    {
        public const string CustomerTagAccess = "custom_reports";

        public const string LineupAccess = "lineup_tracking";

        public const string MultiGameShotChartAccess = "multigame_shot_chart";

        public const string PlayCallLineupAnalysisAccess = "playcall_lineup_analysis";

        public const string FiltrationAccess = "filtration";

        public const string LegacyPclaAccess = "legacy_pcla_access";
    }
}
