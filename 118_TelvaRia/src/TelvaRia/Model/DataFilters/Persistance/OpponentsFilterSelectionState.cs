/*
 * Saved opponent selection: ids of the chosen opponent teams plus the team context they depend on.
 */
namespace TelvaRia.Model.DataFilters.Persistance
{
    public class OpponentsFilterSelectionState : ITeamDependentSelectionState
    {
        public EntityId[] OpponentTeamsIds { get; set; }
        public TeamFilterSelectionState Team { get; set; }
    }
}
