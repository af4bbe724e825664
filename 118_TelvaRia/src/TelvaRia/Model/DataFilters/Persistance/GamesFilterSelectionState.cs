/*
 * Saved game selection: the chosen game ids plus the team context they belong to.
 */
namespace TelvaRia.Model.DataFilters.Persistance
{
    public class GamesFilterSelectionState : ITeamDependentSelectionState
    {
        public EntityId[] GamesIds { get; set; }
        public TeamFilterSelectionState Team { get; set; }
    }
}
