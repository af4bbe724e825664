/*
 * Both types are marked obsolete. They specialize the shared bat-and-ball player and game player
 * for softball without adding any fields, and the game player is typed with SoftballPlayer.
 */
using System;

namespace LanvaLix.Sport
{
  [Obsolete("Don't use in new code.There is no softball db model anymore but keeping the softball classes.")]
  public class SoftballGamePlayer : BatballGamePlayer<SoftballPlayer>
  {
  }

  [Obsolete("Don't use in new code.There is no softball db model anymore but keeping the softball classes.")]
  public class SoftballPlayer : BatballPlayer
  {
  }
}
