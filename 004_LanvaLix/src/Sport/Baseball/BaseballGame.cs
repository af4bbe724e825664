/*
 * Makes the shared bat-and-ball game concrete for baseball.
 */
namespace LanvaLix.Sport.Baseball
{
  public class BaseballGame : BatballGame
  {
  }

}
