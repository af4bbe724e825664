namespace LanvaLix.Sport
{
    /// <summary>
    /// The first three members have the same order and numbers as ArmDexterity, with Unknown added
    /// as 3.
    /// </summary>
    public enum LeftRight
    {
        Right,
        Left,
        Switch,
        Unknown,

        // Named by the data builders and converters of 077.
        GUT
    }

}
