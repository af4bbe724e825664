namespace LanvaLix.Baseball.Consolidated.Source;

/// <summary>
/// Values are explicit, from 0 to 31. New movements should take 32.
/// </summary>
public enum RunnerMovementHow
{
    Unknown = 0,
    Advanced = 1,
    AdvanceOnThrow = 2,
    Balk = 3,
    CaughtStealing = 4,
    CaughtStealingDelayed = 5,
    DefensiveIndifference = 6,
    DoubledOff = 7,
    Error = 8,
    ForceOut = 9,
    HitByBattedBall = 10,
    InterferenceSlide = 11,
    InterferenceBatter = 12,
    InterferenceFan = 13,
    InterferenceCatcher = 14,
    InterferenceRunner = 15,
    Out = 16,
    LeftOnBase = 17,
    PassedBall = 18,
    Pickoff = 19,
    PickoffCaughtStealing = 20,
    PickoffError = 21,
    PickoffStolenBase = 22,
    StretchOut = 23,
    StretchSafe = 24,
    StolenBase = 25,
    StolenBaseDelayed = 26,
    StolenBaseError = 27,
    WildPitch = 28,
    DefensiveInterference = 29,
    OtherNonBipSafe = 30,
    RunnerLeftEarly = 31,
}
