namespace LanvaLix.Baseball
{
    /// <summary>
    /// One row of the feedback report on loggers.
    /// </summary>
    public class LoggerFeedbackReport
    {
    }
}
