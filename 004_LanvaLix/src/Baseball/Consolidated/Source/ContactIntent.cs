/*
 * Lists what a batter meant to do on contact, with None at zero and the swing and bunt intents at
 * explicit values from one to ten.
 */
namespace LanvaLix.Baseball.Consolidated.Source
{
    public enum ContactIntent
    {
        None = 0,
        Hit = 1,

        /// <summary>
        /// Members are not in numeric order, but each value is explicit, so reordering lines
        /// changes no number.
        /// </summary>
        MoveRunners = 10,
        Sacrifice = 2,
        Protect = 3,
        BuntHit = 9,
        BuntDrag = 8,
        BuntSacrifice = 6,
        BuntSuicideSqueeze = 4,
        BuntSafetySqueeze = 5,
        BuntPush = 7,

        // Named by the data builders and converters of 077.
        ButterflyBall = 11,
        FlairBack = 12,
        HardPop = 13,
        LayedUpSlider = 14,
        Pop = 15,
        ToteFSlap = 16
    }
}
