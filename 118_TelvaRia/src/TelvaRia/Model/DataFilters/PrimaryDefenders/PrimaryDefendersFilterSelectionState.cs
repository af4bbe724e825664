using Newtonsoft.Json;
using TelvaRia.Model.DataFilters.Persistance;

namespace TelvaRia.Model.DataFilters.PrimaryDefenders
{
    /// <summary>
    /// Selection state of <see cref="PrimaryDefendersFilter"/>.
    /// </summary>
    public class PrimaryDefendersFilterSelectionState : ITeamDependentSelectionState
    {
        /// <inheritdoc/>
        public TeamFilterSelectionState Team { get; set; }

        /// <summary>
        /// Gets or sets identifiers of selected players.
        /// </summary>
        public EntityId[] SelectedPlayersIds { get; set; }
    }
}
