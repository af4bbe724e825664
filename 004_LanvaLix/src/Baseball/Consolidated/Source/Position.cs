/*
 * Lists player positions; values 1 to 9 follow the conventional fielder scoring numbers, with
 * Batter at 0 and extra roles above them.
 */
namespace LanvaLix.Baseball.Consolidated.Source
{
    public enum Position
    {
        Batter = 0,
        Pitcher = 1,
        Catcher = 2,
        FirstBase = 3,
        SecondBase = 4,
        ThirdBase = 5,
        ShortStop = 6,
        LeftField = 7,
        CenterField = 8,
        RightField = 9,
        DesignatedHitter = 10,
        Unknown = 11,
        DesignatedPlayer = 12,
        ExtraHitter = 13,
        None = 14,
        DefaultPosition = 15,
        /// <summary>
        /// HorseRider and GhostRunner_A jump to 100 and 200, which leaves gaps after 15.
        /// </summary>
        HorseRider = 100,
        GhostRunner_A = 200,

        // Named by the data builders and converters of 077.
        Flex = 201,
        REMOVED = 202
    }
}
