namespace TelvaRia.Model.DataFilters.Persistance
{
    /// <summary>
    /// The saved selection of one filter, as stored in DataFiltersSelectionState.
    /// </summary>
    public interface ISelectionState
    {
    }
}
