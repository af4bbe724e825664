namespace Pelberia.Common
{
    /// <summary>
    /// Used for safe areas.
    /// Inverse: 0 - 1 -> 1 - 0 from the left.
    /// </summary>
    public enum SafeAreaType
    {
        /// <summary>
        /// Inverse mirrors the horizontal range.
        /// </summary>
        Regular,
        Inverse,
        SafeArea = Regular,
    }
}
