/*
 * Stores a free-form filter as its display summary and its filter string.
 */
namespace TelvaRia.Model.DataFilters.Persistance
{
    public class GenericFilterSelectionState : ISelectionState
    {
        public string Summary { get; set; }
        public string FilterString { get; set; }
    }
}
