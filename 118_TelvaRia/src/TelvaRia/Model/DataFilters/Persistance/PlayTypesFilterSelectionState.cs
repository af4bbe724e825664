/*
 * Saved play-type selection as an overall flag plus chosen unique ids; the subclass adds a
 * group-level overall flag and the selected sub-filter key.
 */
namespace TelvaRia.Model.DataFilters.Persistance
{
    public class PlayTypesFilterSelectionState : ISelectionState
    {
        public bool IsOverallSelected { get; set; }
        public string[] UniqueIds { get; set; }
    }

    public class PlayTypesWithSubGroupsFilterSelectionState : PlayTypesFilterSelectionState
    {
        public bool IsGroupOverallSelected { get; set; }
        public string SelectedSubFilterKey { get; set; }
    }
}
