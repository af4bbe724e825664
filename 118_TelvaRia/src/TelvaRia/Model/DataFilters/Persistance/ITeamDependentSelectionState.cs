/*
 * Selection state that also carries a settable team selection.
 */
namespace TelvaRia.Model.DataFilters.Persistance
{
    public interface ITeamDependentSelectionState : ISelectionState
    {
        TeamFilterSelectionState Team { get; set; }
    }
}
