/*
 * Lists throw types with explicit values from Unknown 0 to Upper 42. Values 1 to 13 give how a
 * fielder throws, 14 to 16 give pickoff styles, and 17 onward add hand, body and height
 * descriptors.
 */
namespace LanvaLix.Baseball
{
    public enum ThrowType
    {
        Unknown = 0,
        Set = 1,
        OnTheRun = 2,
        AcrossBody = 3,
        FromOneKnee = 4,
        UnderhandToss = 5,
        DpPivot = 6,
        TakeOut = 7,
        OverhandToss = 8,
        CrowHop = 9,
        Other = 10,
        Toss = 11,
        JumpOrOffBalance = 12,
        FromTheGround = 13,
        /// <summary>
        /// Bluff, Lob and Snap repeat the PickoffAttemptThrowType names but are numbered 14 to 16
        /// here, not 1 to 3, so any mapping between the two enums must go by name.
        /// </summary>
        Bluff = 14,
        Lob = 15,
        Snap = 16,

        // Named by the data builders and converters of 077.
        Above = 17,
        Backhand = 18,
        Bare = 19,
        Behind = 20,
        Below = 21,
        Bounce = 22,
        Gloved = 23,
        IGrabbed = 24,
        InFront = 25,
        Jump = 26,
        Jumped = 27,
        Knuckle = 28,
        Low = 29,
        Medium = 30,
        No = 31,
        NoThrow = 32,
        OrthodoxBackhand = 33,
        OrthodoxForehand = 34,
        Overhand = 35,
        Pop = 36,
        Prone = 37,
        Reverse = 38,
        RolePlayed = 39,
        Sidearm = 40,
        Underhand = 41,
        Upper = 42
    }
}
