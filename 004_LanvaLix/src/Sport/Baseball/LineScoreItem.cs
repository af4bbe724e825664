/*
 * Holds one line score value split into away and home integers.
 */
namespace LanvaLix.Sport.Baseball
{
  public class LineScoreItem
  {
    public int Away { get; set; }
    public int Home { get; set; }
  }
}
