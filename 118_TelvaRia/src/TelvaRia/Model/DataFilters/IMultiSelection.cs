namespace TelvaRia.Model.DataFilters
{
    /// <summary>
    /// Represents multple selection behavior for filters.
    /// </summary>
    public interface IMultiSelection
    {
        /// <summary>
        /// Indicates whether all values are selected.
        /// </summary>
        bool IsAllSelected { get; set; }
    }
}
