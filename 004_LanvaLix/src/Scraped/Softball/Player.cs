/*
 * Reuses the shared scraped player as the softball player type.
 */
using LanvaLix.Scraped.Batball;

namespace  LanvaLix.Scraped.Softball
{
  public class Player: Batball.Player
  {

  }
}
