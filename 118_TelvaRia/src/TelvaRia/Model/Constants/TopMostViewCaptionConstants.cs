/*
 * Short caption strings for top-most views, keyed by the same member names as
 * TopMostViewConstants.
 */
namespace TelvaRia.Model.Constants
{
    public class TopMostViewCaptionConstants
    {
        public const string LoginView = "Login";

        public const string MultiGameShotChartView = "MGSC";

        public const string PlayCallLineupView = "PCLA";

        public const string TestView = "Test";
    }
}
