/*
 * Lists ball-in-play contact types. None is 0, GroundBall through Other are 1 to 7, and
 * AllFlyBalls is 8.
 */
namespace Pelberia.Baseball.Model.DataFilters
{
    /// <summary>
    /// Represents ball-in-play contact types.
    /// </summary>
    public enum BipTypeFilterOption : int
    {
        None = 0,
        GroundBall,
        LineDrive,
        FlyBall,
        Flare,
        Popup,
        Bunt,
        Other,
        AllFlyBalls
    }
}
