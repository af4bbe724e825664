/*
 * Column keys and row splits for base running grids; rows run from Overall and count groups
 * through each ball-strike count, ZeroZero to ThreeTwo.
 */
namespace LanvaLix.Baseball
{
    public enum BaseRunningGridColumns
    {
        SbAttempts,
        Sb,
        Cs,
        Rg,
        Di
    }
    public enum BaseRunningGrids
    {
        Overall,
        Ahead,
        Behind,
        Even,
        FirstPitchStrike,
        HittersCount,
        TwoStrikes,
        TwoStrikesExclThreeTwo,
        ZeroZero,
        ZeroOne,
        ZeroTwo,
        OneZero,
        OneOne,
        OneTwo,
        TwoZero,
        TwoOne,
        TwoTwo,
        ThreeZero,
        ThreeOne,
        ThreeTwo
    }
}
