namespace LanvaLix.Operations
{
    /// <summary>
    /// An enumeration defining content type game log
    /// </summary>
    public enum GameLogContentType
    {
        /// <summary>
        /// Text is 0 and is the default content type.
        /// </summary>
        Text = 0,
        JSON = 1
    }
}
