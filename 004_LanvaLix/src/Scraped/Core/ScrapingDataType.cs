/*
 * Scraped data kinds numbered 1 to 4; zero names no member.
 */
namespace LanvaLix.Scraped.Core
{
    public enum ScrapingDataType
    {
        GameSchedule = 1,
        Roster = 2,
        Boxscore = 3,
        PlayByPlay = 4
    }
}
