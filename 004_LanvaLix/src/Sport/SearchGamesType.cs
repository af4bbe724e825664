/*
 * Game search filters where All at 0 is default and the rest combine side and result.
 */
namespace LanvaLix.Sport
{
    public enum SearchGamesType
    {
        All = 0,
        Home = 1,
        Away = 2,
        Win = 3,
        Loss = 4,
        HomeWin = 5,
        HomeLoss = 6,
        AwayWin = 7,
        AwayLoss = 8,
    }
}
