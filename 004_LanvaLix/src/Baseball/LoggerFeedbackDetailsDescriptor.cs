namespace LanvaLix.Baseball
{
    /// <summary>
    /// Asks for the detailed feedback on a logger.
    /// </summary>
    public class LoggerFeedbackDetailsDescriptor
    {
    }
}
