/*
 * Links a player to a boxscore and records whether the player was on the home side.
 */
namespace LanvaLix.Sport
{
  public class PlayerGameBoxscore
  {
    public Player Player { get; set; }
    public bool IsHome { get; set; }

  }

}
