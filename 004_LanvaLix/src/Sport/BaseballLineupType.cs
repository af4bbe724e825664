namespace LanvaLix.Sport
{
    /// <summary>
    /// Members match the scraped LineupType, though this enum is not serialized by name.
    /// </summary>
    public enum BaseballLineupType
    {
        Starting,
        Bench,
        Bullpen,

        // Named by the data builders and converters of 077.
        Batting,
        Fielding,

        // Named by the data builders and converters of 077.
        None
    }
}
