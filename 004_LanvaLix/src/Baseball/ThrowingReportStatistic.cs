/*
 * Lists throwing report statistics in groups of six targets each: all throws, first, second,
 * third, home and cutoff, numbered implicitly.
 */
namespace LanvaLix.Baseball
{
    public enum ThrowingReportStatistic
    {
        None = 0,
        OverallAllThrows,
        OverallTo1B,
        OverallTo2B,
        OverallTo3B,
        OverallToHome,
        OverallToCutoff,
        /// <summary>
        /// The groups start at 1, 7, 13 and 19: overall, Bip safe, Bip out and Bip throwing error.
        /// </summary>
        BipSafeAllThrows,
        BipSafeTo1B,
        BipSafeTo2B,
        BipSafeTo3B,
        BipSafeToHome,
        BipSafeToCutoff,
        BipOutAllThrows,
        BipOutTo1B,
        BipOutTo2B,
        BipOutTo3B,
        BipOutToHome,
        BipOutToCutoff,
        BipThrowingErrorAllThrows,
        BipThrowingErrorTo1B,
        BipThrowingErrorTo2B,
        BipThrowingErrorTo3B,
        BipThrowingErrorToHome,
        BipThrowingErrorToCutoff,
    }
}
