namespace Pelberia.Baseball.Model.DataFilters
{
    /// <summary>
    /// Represents whether a batter strided.
    /// </summary>
    public enum BatterStrideFilterOption : int
    {
        /// <summary>
        /// No member is zero, so a default-initialized value matches neither option.
        /// </summary>
        Stride = 1,
        NoStride = 2,
    }
}
