namespace LanvaLix.Baseball.Consolidated.Source
{
    /// <summary>
    /// None = 0 means the pitch result has no modifier.
    /// </summary>
    public enum PitchResultModifier
    {
        None = 0,
        AutomaticBall = 1,
        AutomaticStrike = 2,
        FoulTip = 3,
        NoPitch = 4,
        IllegalPitch = 5,

        // Named by the data builders and converters of 077.
        Attempted = 6,
        Looking = 7,
        Swinging = 8,
        Unknown = 9,

        // Named by the data builders of 077.
        InPlay = 10,
        Automatic = 11,
    }
}
