namespace LanvaLix.Mobile
{
    /// <summary>
    /// OS Platform
    /// </summary>
    public enum OSPlatform : byte
    {
        /// <summary>
        /// Android
        /// </summary>
        Android,

        /// <summary>
        /// iOS
        /// </summary>
        iOS,

        /// <summary>
        /// macOS
        /// </summary>
        macOS,

        /// <summary>
        /// Windows
        /// </summary>
        Windows
    }
}
