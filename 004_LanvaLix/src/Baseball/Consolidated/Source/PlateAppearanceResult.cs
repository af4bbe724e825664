using System;

namespace LanvaLix.Baseball.Consolidated.Source
{
    public enum PlateAppearanceResult
    {
        /*
         * New values for PlateAppearanceResult should be added only at the END of the list!
         * Do not add to the middle; the enum values are stored in the database by value.
         */

        None = 0,
        Unknown = 1,
        BatterInterference = 2,
        BuntGroundedIntoDoublePlay = 3,
        BuntGroundout = 4,
        BuntLineout = 5,
        BuntPopout = 6,
        BuntPopupIntoDoublePlay = 7,
        CatcherInterference = 8,
        Double = 9,
        DoublePlay = 10,
        FanInterference = 11,

        /// <summary>
        /// The value 12 is kept so stored rows still map to a member. New code gets an Obsolete
        /// warning and should write FieldersChoiceSafe (44).
        /// </summary>
        [Obsolete("Use FieldersChoiceSafe value.")]
        FieldersChoice = 12,
        FieldersChoiceOut = 13,
        FieldError = 14,
        FlyBallIntoDoublePlay = 15,
        Flyout = 16,
        Forceout = 17,
        GroundedIntoDoublePlay = 18,
        GroundedIntoTriplePlay = 19,
        Groundout = 20,
        GroundRuleDouble = 21,
        HitByPitch = 22,
        HomeRun = 23,
        IntentionalWalk = 24,
        LinedIntoDoublePlay = 25,
        LinedIntoTriplePlay = 26,
        Lineout = 27,
        Popout = 28,
        PoppedIntoDoublePlay = 29,
        RunnerOut = 30,
        SacrificeBunt = 31,
        SacrificeBuntDoublePlay = 32,
        SacrificeFly = 33,
        SacrificeFlyDoublePlay = 34,
        Single = 35,
        Strikeout = 36,
        StrikeoutDoublePlay = 37,
        Triple = 38,
        TriplePlay = 39,
        Walk = 40,
        BuntLinedIntoDoublePlay = 41,
        InfieldFlyRule = 42,
        /// <summary>
        /// Each value after this point marks a later addition appended at the end, as the rule
        /// above requires.
        /// </summary>
        ErrorThrow = 43, // Throwing errors that do not end the play

        FieldersChoiceSafe = 44,
        HomeRunInsideThePark = 45,
        InterferenceFielder = 46,
        InterferenceRunner = 47,
        OtherOut = 48, // Specifically from OtherManual to Out
        OtherSafe = 49, // Specifically from OtherManual to Safe

        /// <summary>
        /// The next new member should take 51.
        /// </summary>
        BatterOutOfBox = 50,

        // Named by the data builders and converters of 077.
        InProgress = 51,
        NoPlateAppearanceResult = 52,
        UndeterminedResult = 53,
        UpperHit = 54
    }
}
