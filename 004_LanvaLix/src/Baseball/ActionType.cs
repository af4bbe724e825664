/*
 * Two enums of baseball play actions. ActionType is the full list, from balks and pickoffs to
 * substitutions and reviews, with None as its default. ActionType2 is a smaller set covering
 * errors and caught or picked off stealing. Both are numbered by position, so shared names carry
 * different numbers: Error is 12 in ActionType but 2 in ActionType2.
 */
namespace LanvaLix.Baseball
{
    public enum ActionType
    {
        None,
        Unknown,
        Balk,
        BaseRunningDoublePlay,
        BatterTurn,
        CaughtStealing2B,
        CaughtStealing3B,
        CaughtStealingHome,
        DefensiveIndifference,
        DefensiveSubstitution,
        DefensiveSwitch,
        Ejection,
        Error,
        GameAdvisory,
        OffensiveSubstitution,
        PassedBall,
        PickedOffStealing2B,
        PickedOffStealing3B,
        PickedOffStealingHome,
        Pickoff1B,
        Pickoff2B,
        Pickoff3B,
        PickoffAttempt1B,
        PickoffAttempt2B,
        PickoffAttempt3B,
        PickoffError1B,
        PickoffError2B,
        PickoffError3B,
        PitchingSubstitution,
        PlayerInjured,
        RunnerAdvance,
        RunnerInterference,
        RunnerOut,
        StolenBase2B,
        StolenBase3B,
        StolenBaseHome,
        UmpireSubstitution,
        WildPitch,
        ManagerReview,
        UmpireReview,
        RunnerPlaced,
        PitcherSwitch,
        PinchHitterIn,
        PinchRunner,
        Substitution,

        // Named by the data builders of 077.
        LeadRunner
    }

    /// <summary>
    /// Converting between ActionType and ActionType2 has to go by member name, since a cast would
    /// map Error (2) onto Balk.
    /// </summary>
    public enum ActionType2
    {
        None,
        Unknown,
        Error,
        CaughtStealing2B,
        CaughtStealing3B,
        CaughtStealingHome,
        PickedOffStealing2B,
        PickedOffStealing3B,
        PickedOffStealingHome
    }
}
