/*
 * Holds the away and home values of one softball linescore entry.
 */
namespace LanvaLix.Scraped.Softball
{
  public class Linescore
  {
    public int Away { get; set; }
    public int Home { get; set; }
  }
}
