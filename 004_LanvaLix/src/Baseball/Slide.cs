/*
 * Lists runner return actions, which are SlideBack, StandingBack or Freeze, with Unknown at zero.
 */
namespace LanvaLix.Baseball
{
    public enum Slide
    {
        Unknown = 0,
        SlideBack = 1,
        StandingBack = 2,
        Freeze = 3,
    }
}
