/*
 * Lists described outcomes of pickoff and advance attempts, defensive indifference at each base,
 * and whether the runner slid, with CannotIdentify at zero.
 */
namespace LanvaLix.Baseball
{
    public enum ResultDescription
    {
        CannotIdentify = 0,
        /// <summary>
        /// The pickoff and advance members pair safe or out with the same or the next base, and use
        /// values 1 to 8.
        /// </summary>
        PickOffAttemptSafeAtSameBase = 1,
        PickOffAttemptOutAtSameBase = 2,
        PickOffAttemptSafeAtNextBase = 3,
        PickOffAttemptOutAtNextBase = 4,
        AdvanceAttemptSafeAtSameBase = 5,
        AdvanceAttemptOutAtSameBase = 6,
        AdvanceAttemptSafeAtNextBase = 7,
        AdvanceAttemptOutAtNextBase = 8,
        DefensiveIndifferenceFirstBase = 9,
        DefensiveIndifferenceSecondndBase = 10,
        DefensiveIndifferenceThirdBase = 11,
        DefensiveIndifferenceHomePlate = 12,
        /// <summary>
        /// The sliding yes and no values share this enum with the play outcomes, as 13 and 14.
        /// </summary>
        RunnerSlidingYes = 13,
        RunnerSlidingNo = 14,
    }
}
