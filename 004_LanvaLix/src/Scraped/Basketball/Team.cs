/*
 * A scraped basketball team that adds a mascot name.
 */
namespace LanvaLix.Scraped.Basketball
{
    public class Team : Core.Team
    {
        public string Mascot { get; set; }
    }
}
