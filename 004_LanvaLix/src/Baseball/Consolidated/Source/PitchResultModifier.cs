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
        IllegalPitch = 5
    }
}
