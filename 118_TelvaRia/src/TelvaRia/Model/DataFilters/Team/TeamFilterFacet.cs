/*
 * Stores the raw values of a team selection: seven entity ids and the defensive flag. Each setter
 * uses ReactiveUI's RaiseAndSetIfChanged on its backing field, which assigns the value and raises
 * a property change only when the new value differs. TeamFilter exposes these values through its
 * own forwarding properties.
 */
using ReactiveUI;
using Pelberia.Filtering;

namespace TelvaRia.Model.DataFilters.Team
{
    public class TeamFilterFacet : SingleFilterFacet
    {
        private EntityId _leagueId;
        private EntityId _seasonId;
        private EntityId _competitionId;
        private EntityId _divisionId;
        private EntityId _conferenceId;
        private EntityId _teamId;
        private EntityId _teamDivisionId;
        private bool _defensive;

        public EntityId LeagueId
        {
            get => _leagueId;
            // Setting the same league id again raises no notification.
            set => this.RaiseAndSetIfChanged(ref _leagueId, value);
        }

        public EntityId SeasonId
        {
            get => _seasonId;
            set => this.RaiseAndSetIfChanged(ref _seasonId, value);
        }

        public EntityId CompetitionId
        {
            get => _competitionId;
            set => this.RaiseAndSetIfChanged(ref _competitionId, value);
        }

        public EntityId DivisionId
        {
            get => _divisionId;
            set => this.RaiseAndSetIfChanged(ref _divisionId, value);
        }

        public EntityId ConferenceId
        {
            get => _conferenceId;
            set => this.RaiseAndSetIfChanged(ref _conferenceId, value);
        }

        public EntityId TeamId
        {
            get => _teamId;
            set => this.RaiseAndSetIfChanged(ref _teamId, value);
        }

        public EntityId TeamDivisionId
        {
            get => _teamDivisionId;
            set => this.RaiseAndSetIfChanged(ref _teamDivisionId, value);
        }

        public bool Defensive
        {
            get => _defensive;
            // Defensive starts as false and returns to it on TeamFilter.Reset.
            set => this.RaiseAndSetIfChanged(ref _defensive, value);
        }
    }
}
