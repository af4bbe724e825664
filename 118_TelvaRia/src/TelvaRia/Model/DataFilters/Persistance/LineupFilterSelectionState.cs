/*
 * Saved lineup selection for one team: each chosen player paired with an on-court flag, together
 * with the team context the lineup was picked under.
 */
namespace TelvaRia.Model.DataFilters.Persistance
{
    public class LineupFilterSelectionState : ITeamDependentSelectionState
    {
        public TeamFilterSelectionState Team { get; set; }
        public PlayerSelection[] SelectedPlayers { get; set; }
    }

    public class PlayerSelection
    {
        public EntityId PlayerId { get; set; }
        public bool OnCourt { get; set; }
    }
}
