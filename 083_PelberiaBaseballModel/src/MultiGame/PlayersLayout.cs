
/*
 * Names multi-player screen layouts; None is -1, so a default of 0 means One.
 */
namespace Pelberia.Baseball.Model.MultiGame
{
    public enum PlayersLayout
    {
        None = -1,

        One = 0,

        Two = 1,

        OnePlusTwo = 2,

        OnePlusThree = 3,

        TwoByTwo = 4
    };
}
