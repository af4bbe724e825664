/*
 * Extends the scraped core game with a softball score, a linescore list and a doubleheader marker.
 */
using LanvaLix.Scraped.Batball;
using LanvaLix.Sport;
using LanvaLix.Scraped.Core;

namespace LanvaLix.Scraped.Softball
{
  public class Game : Core.Game
  {
    /// <summary>
    /// DoubleHeader starts at -1 rather than the int default of 0.
    /// </summary>
    public Game()
    {
      DoubleHeader = -1;
    }

    public GameScore Score { get; set; }
    public System.Collections.Generic.List<Linescore> Linescore { get; set; }
    public int DoubleHeader { get; set; }

  }
}
