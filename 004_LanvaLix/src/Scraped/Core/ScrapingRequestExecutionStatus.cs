/*
 * Request execution states where Unknown is 0 and Running comes last at 5.
 */
namespace LanvaLix.Scraped.Core
{
    public enum ScrapingRequestExecutionStatus
    {
        Unknown = 0,
        Pending = 1,
        Success = 2,
        Fail = 3,
        Timeout = 4,
        Running = 5
    }

}
