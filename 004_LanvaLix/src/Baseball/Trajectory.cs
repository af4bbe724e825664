/*
 * Lists batted-ball trajectories with explicit values; the bunt variants fill 2 to 6, plus
 * BuntFlare at 12, which comes after Flare at 11.
 */
using System.Xml.Serialization;

namespace LanvaLix.Baseball
{
    public enum Trajectory
    {
        None = 0,
        Unknown = 1,
        Bunt = 2,
        BuntFlyBall = 3,
        BuntGroundBall = 4,
        BuntLineDrive = 5,
        BuntPopup = 6,
        FlyBall = 7,
        GroundBall = 8,
        LineDrive = 9,
        Popup = 10,
        Flare = 11,
        BuntFlare = 12
    }
}
