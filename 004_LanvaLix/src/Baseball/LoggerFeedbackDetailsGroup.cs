namespace LanvaLix.Baseball
{
    /// <summary>
    /// One group of the detailed feedback on a logger.
    /// </summary>
    public class LoggerFeedbackDetailsGroup
    {
    }
}
