/*
 * Basketball payroll record categories with explicit codes 1 through 23 and no gaps, so the
 * default 0 matches no member.
 */
namespace LanvaLix.Payroll
{
    public enum BasketballPayrollRecordType
    {
        StandardLogging = 1,
        PartialGame = 2,
        /// <summary>
        /// Members prefixed TechIssues_ (3 to 8) and TechIssue_ (13, 15) are separate codes and not
        /// numbered as one block.
        /// </summary>
        TechIssues_SegmentProblem = 3,
        TechIssues_EncoderProblem = 4,
        TechIssues_DirecTvProblem = 5,
        TechIssues_DownloadingIssues = 6,
        TechIssues_BadClips = 7,
        TechIssues_PbpIssues = 8,
        AbandonedGame = 9,
        OperationsWork = 10,
        OnlyAFewClips = 11,
        AlmostAllClipsOnDifferentDay = 12,
        TechIssue_General = 13,
        BonusPay = 14,
        TechIssue_IncorrectVideo = 15,
        LiveGamePay = 16,
        PaidOnPreviousPayroll = 17,
        PoorVideoQuality = 18,
        PlayerMinutesWork = 19,
        TrainingGame = 20,
        TrainingPay = 21,
        ShiftPay = 22,
        DuplicateEntry = 23,
    }
}
