namespace LanvaLix.Baseball
{
    /// <summary>
    /// Values are explicit, so reordering members keeps their numbers.
    /// </summary>
    public enum RunKind
    {
        None = 0,
        Score = 1,
        To = 2,
        OutAt = 3,
        DoubledOff = 4,
        Steal = 5,
        BatterInterference = 6,
        CaughtStealing = 7,

        // Named by the data builders and converters of 077.
        Advance = 8,
        Out = 9,
        Pickoff = 10,
        PickoffError = 11,
        ScoringPlay = 12,
        StolenBase = 13,
        Unknown = 14,

        // Earned-run kinds, named by the game builders of 077.
        Earned = 15,
        Unearned = 16,
        EarnedPartial = 17,
        Unearned3OPlay = 18,
        UnearnedProduced = 19,
        CompletedInTeamErased = 20
    }
}
