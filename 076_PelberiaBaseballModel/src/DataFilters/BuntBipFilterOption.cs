/*
 * Lists bunt ball-in-play outcomes. None is 0, the specific kinds are 1 to 7, AllBuntBip is 8 and
 * Other is 9.
 */
namespace Pelberia.Baseball.Model.DataFilters
{
    /// <summary>
    /// Represents bunt ball-in-play outcomes.
    /// </summary>
    public enum BuntBipFilterOption : int
    {
        None = 0,
        Bunt,
        BuntSacrifice,
        BuntGroundBall,
        BuntLineDrive,
        BuntFlyBall,
        BuntPopup,
        BuntFlare,
        AllBuntBip,
        Other,
    }
}
