/*
 * Codes for ball-in-play results. Overall is -1 and None is 0, the specific results run from 1 to
 * 41, and the summary values BipSafe, BipOut and Out sit far above them at 1000, 10001 and 10002.
 * Many codes match ExportNonBipResult and ExportBuntBipType, for example Strikeout is 36 and
 * SacrificeBunt is 31 in each enum that has them.
 */
namespace Pelberia.Baseball.Data.Contracts.Export
{
  public enum ExportBipResult
  {
    Overall = -1,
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
    /// <summary>
    /// Sits after Walk at 41 instead of among the other bunt results.
    /// </summary>
    BuntLinedIntoDoublePlay = 41,

    BipSafe = 1000,
    BipOut = 10001,
    Out = 10002
  }
}
