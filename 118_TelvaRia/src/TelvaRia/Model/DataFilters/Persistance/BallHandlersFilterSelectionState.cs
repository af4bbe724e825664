/*
 * Stores the saved ball-handler filter: the team choice, plus each selected player with separate
 * flags for pre-pass and post-pass.
 */
namespace TelvaRia.Model.DataFilters.Persistance
{
    public class BallHandlersFilterSelectionState : ITeamDependentSelectionState
    {
        public TeamFilterSelectionState Team { get; set; }
        public BallHandlerSelection[] SelectedPlayers { get; set; }
    }

    public class BallHandlerSelection
    {
        public EntityId PlayerId { get; set; }
        public bool PrePass { get; set; }
        public bool PostPass { get; set; }
    }
}
