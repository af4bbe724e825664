/*
 * Two enums of plate appearance outcomes. AtbatType lists hits, outs, walks, interference, and
 * double and triple plays, starting at None = 0. AtbatType2 is a narrower set of runner and pitch
 * events such as stolen bases, pickoffs, wild pitches and passed balls. Values follow declaration
 * order, with no explicit numbers after None.
 */
namespace LanvaLix.Baseball
{
    public enum AtbatType
    {
        None = 0,
        Unknown,
        BatterInterference,
        BuntGroundedIntoDoublePlay,
        BuntGroundout,
        BuntLineout,
        BuntPopout,
        BuntPopupIntoDoublePlay,
        CatcherInterference,
        Double,
        DoublePlay,
        FanInterference,
        FieldersChoice,
        FieldersChoiceOut,
        FieldError,
        FlyBallIntoDoublePlay,
        Flyout,
        Forceout,
        GroundedIntoDoublePlay,
        GroundedIntoTriplePlay,
        Groundout,
        GroundRuleDouble,
        HitByPitch,
        HomeRun,
        IntentionalWalk,
        LinedIntoDoublePlay,
        LinedIntoTriplePlay,
        Lineout,
        Popout,
        PoppedIntoDoublePlay,
        RunnerOut,
        SacrificeBunt,
        SacrificeBuntDoublePlay,
        SacrificeFly,
        SacrificeFlyDoublePlay,
        Single,
        Strikeout,
        StrikeoutDoublePlay,
        Triple,
        TriplePlay,
        Walk,
        BuntLinedIntoDoublePlay,
        InfieldFlyRule,
        ErrorThrow,
        FieldersChoiceSafe,
        HomeRunInsideThePark,
        InterferenceFielder,
        InterferenceRunner,
        OtherOut,
        OtherSafe
    }
    /// <summary>
    /// Every name here also exists in ActionType, but the numbers differ: RunnerOut is 14 here, 30
    /// in AtbatType and 32 in ActionType, so convert by name, never by cast.
    /// </summary>
    public enum AtbatType2
    {
        None = 0,
        Unknown,
        CaughtStealing2B,
        CaughtStealing3B,
        CaughtStealingHome,
        DefensiveIndifference,
        Error,
        PassedBall,
        PickedOffStealing2B,
        PickedOffStealing3B,
        PickedOffStealingHome,
        Pickoff1B,
        Pickoff2B,
        Pickoff3B,
        RunnerOut,
        StolenBase2B,
        StolenBase3B,
        StolenBaseHome,
        WildPitch
    }
}
