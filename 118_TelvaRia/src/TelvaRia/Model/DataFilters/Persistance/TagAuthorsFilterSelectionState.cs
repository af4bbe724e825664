/*
 * Saved tag author selection, stored as the chosen user names.
 */
namespace TelvaRia.Model.DataFilters.Persistance
{
    public class TagAuthorsFilterSelectionState : ISelectionState
    {
        public string[] UserNames { get; set; }
    }
}
