namespace LanvaLix.Baseball.Consolidated.Source
{
    /// <summary>
    /// Other = 6 is the catch-all for results not listed.
    /// </summary>
    public enum PitchResult
    {
        None = 0,
        Ball = 1,
        Bip = 2,
        Foul = 3,
        StrikeSwinging = 4,
        StrikeTaken = 5,
        Other = 6,

        // Named by the data builders and converters of 077.
        BallInPlay = 7,
        SwingingStrike = 8,
        Undetermined = 9,

        // Named by the data builders of 077.
        Strike = 10,
        OutOfPlay = 11,
    }
}
