namespace TelvaRia.Model.DataFilters
{
    /// <summary>
    /// Marks the filters that stay available while CBox mode is on.
    /// </summary>
    public interface ICBoxFilter
    {
    }
}
