/*
 * Specializes string play-by-play to the softball scraped game.
 */
using LanvaLix.Scraped.Core;

namespace LanvaLix.Scraped.Softball
{
  public class PlayByPlay : StringPlayByPlay<Game>
  {
  }
}
