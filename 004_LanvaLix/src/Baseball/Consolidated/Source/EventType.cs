namespace LanvaLix.Baseball.Consolidated.Source
{
    /// <summary>
    /// Numbering starts at 1, so default(EventType) = 0 matches no event type. Values are explicit,
    /// and new types should take 12 onward.
    /// </summary>
    public enum EventType
    {
        Pitch = 1,
        Pickoff = 2,
        Balk = 3,
        Replay = 4,
        Challenge = 5,
        Other = 6,
        InterruptionOfPlay = 7,
        AutomaticIntentionalWalk = 8,
        Action = 9,
        InitialPlateAppearanceMovements = 10,
        RunnerLeftEarly = 11,
        PlateAppearance = 12,

        // Named by the practice session data providers and services.
        Substitution = 13,
        BallEvent = 14,
        PlayerSub = 15,
        TrainingWorkoutEvent = 16,
        SubstituteGroupOfPlayers = 17,

        // Named by the data builders and converters of 077.
        Testing = 18,
        Training = 19,
        Annotation = 20,
        Combined = 21,
        Out = 22,
        Play = 23,
        RunLastOut = 24,
        Runner = 25,
        StartAtBat = 26,
        UmpireChange = 27,

        // Named by the practice sessions data service of 003: an event of no type yet.
        Unknown = 0,
    }
}
