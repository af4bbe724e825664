/*
 * Baseball play-by-play built on StringPlayByPlay, with Game bound to the baseball Game in this
 * namespace.
 */
using LanvaLix.Scraped.Core;

namespace LanvaLix.Scraped.Baseball
{
    public class PlayByPlay : StringPlayByPlay<Game>
    {
    }
}
