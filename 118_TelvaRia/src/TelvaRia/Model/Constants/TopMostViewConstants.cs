/*
 * View identifiers for top-most views. LoginView and TestView match the caption constants, while
 * MultiGameShotChartView and PlayCallLineupView use longer names than their captions.
 */
namespace TelvaRia.Model.Constants
{
    public class TopMostViewConstants
    {
        public const string LoginView = "Login";

        public const string MultiGameShotChartView = "Multigame";

        public const string PlayCallLineupView = "AdvancedTaggingMain";

        public const string LeaderboardsView = "Leaderboards";

        public const string TagQueryBuilderView = "TagQueryBuilder";

        public const string TestView = "Test";
    }
}
