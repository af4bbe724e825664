/*
 * Pairs a set of short text labels with an enum of pickoff groupings. Both cover the same twelve
 * groupings: attempts, outs and errors, each as All plus first, second and third base. The labels
 * come in two copies, one with a P- prefix and one with a C- prefix. The label class is internal,
 * so only code in this assembly can read it.
 */
namespace Pelberia.Baseball.Model.DataFilters
{
    /// <summary>
    /// Compact label constants for PickoffAttemptType. Labels prefixed with `P-`
    /// are pitcher-scoped; labels prefixed with `C-` are catcher-scoped.
    /// </summary>
    internal static class PickoffAttemptCompactLabels
    {
        /// <summary>
        /// Each label has the form prefix, event code, then All, 1B, 2B or 3B. POA is used for
        /// attempts, PO for outs and POE for errors.
        /// </summary>
        public const string PitcherPickoffAttemptsAll = "P-POA-All";
        public const string PitcherPickoffAttempts1B = "P-POA-1B";
        public const string PitcherPickoffAttempts2B = "P-POA-2B";
        public const string PitcherPickoffAttempts3B = "P-POA-3B";

        public const string PitcherPickoffOutsAll = "P-PO-All";
        public const string PitcherPickoffOuts1B = "P-PO-1B";
        public const string PitcherPickoffOuts2B = "P-PO-2B";
        public const string PitcherPickoffOuts3B = "P-PO-3B";

        public const string PitcherPickoffErrorsAll = "P-POE-All";
        public const string PitcherPickoffErrors1B = "P-POE-1B";
        public const string PitcherPickoffErrors2B = "P-POE-2B";
        public const string PitcherPickoffErrors3B = "P-POE-3B";

        public const string CatcherPickoffAttemptsAll = "C-POA-All";
        public const string CatcherPickoffAttempts1B = "C-POA-1B";
        public const string CatcherPickoffAttempts2B = "C-POA-2B";
        public const string CatcherPickoffAttempts3B = "C-POA-3B";

        public const string CatcherPickoffOutsAll = "C-PO-All";
        public const string CatcherPickoffOuts1B = "C-PO-1B";
        public const string CatcherPickoffOuts2B = "C-PO-2B";
        public const string CatcherPickoffOuts3B = "C-PO-3B";

        public const string CatcherPickoffErrorsAll = "C-POE-All";
        public const string CatcherPickoffErrors1B = "C-POE-1B";
        public const string CatcherPickoffErrors2B = "C-POE-2B";
        public const string CatcherPickoffErrors3B = "C-POE-3B";
    }

    /// <summary>
    /// Defines options for filtering pickoff attempt outcomes by base location.
    /// </summary>
    public enum PickoffAttemptType
    {
        /// <summary>
        /// Implicit values give PickoffAttemptsAll 1 through PickoffAttemptsThirdBase 4, the out
        /// members 5 to 8, and the error members 9 to 12. Inserting a member shifts every member
        /// after it.
        /// </summary>
        None = 0,

        // Pickoff attempts by base
        PickoffAttemptsAll,

        PickoffAttemptsFirstBase,

        PickoffAttemptsSecondBase,

        PickoffAttemptsThirdBase,

        // Pickoff outs by base
        PickoffOutAll,

        PickoffOutFirstBase,

        PickoffOutSecondBase,

        PickoffOutThirdBase,

        // Pickoff errors by base
        PickoffErrorAll,

        PickoffErrorFirstBase,

        PickoffErrorSecondBase,

        PickoffErrorThirdBase,
    }
}
