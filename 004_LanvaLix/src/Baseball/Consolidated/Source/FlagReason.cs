/*
 * Lists flag reasons, covering video, play-by-play, player-name and logging problems, with None as
 * zero.
 */
namespace LanvaLix.Baseball.Consolidated.Source
{
    public enum FlagReason
    {
        None = 0,
        MissingVideo = 1,
        OtherVideoIssue = 2,
        IncorrectPbp = 3,
        PlayerNameIssue = 4,
        LoggingIssue = 5,
        DifficultLoggingEvent = 6,
        NotSureHowToLog = 7,
        Other = 8
    }
}
