/*
 * Agent kinds where only Crawler exists, at 1, so default 0 names none.
 */
namespace LanvaLix.Scraped.Core
{
    public enum AgentType
    {
        Crawler = 1
    }
}
