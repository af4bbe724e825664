/*
 * Snapshots a TeamFilter's values when created, and can later write them back or tell whether the
 * live filter has moved away from them. It records seven values; TeamDivisionId and the filter's
 * teams list are not captured, so neither restoring nor the change check covers them.
 */
using TelvaRia.Model.Utils;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

namespace TelvaRia.Model.DataFilters.Team
{
    public class TeamFilterState : FilterFacetGroupState<HeatMapShot>
    {
        internal EntityId LeagueId { get; }

        internal EntityId SeasonId { get; }

        internal EntityId CompetitionId { get; }

        internal EntityId DivisionId { get; }

        internal EntityId ConferenceId { get; }

        internal EntityId TeamId { get; }

        internal bool Defensive { get; }


        public TeamFilterState(TeamFilter filter)
            : base(filter)
        {
            LeagueId = filter.LeagueId;
            SeasonId = filter.SeasonId;
            CompetitionId = filter.CompetitionId;
            DivisionId = filter.DivisionId;
            ConferenceId = filter.ConferenceId;
            TeamId = filter.TeamId;
            Defensive = filter.Defensive;
        }

        public override void RestoreState(IFilterFacetGroup<HeatMapShot> group)
        {
            base.RestoreState(group);

            CommonContract.RequiresArgumentNotNull(group != null, nameof(group));

            // The cast throws InvalidCastException if the group is not a TeamFilter.
            TeamFilter teamFilter = (TeamFilter)group;

            // TeamFilter.RestoreState applies the values through its setters and then signals
            // WholeModelUpdated.
            teamFilter.RestoreState(this);
        }

        public override bool IsChanged(IFilterFacetGroup<HeatMapShot> group)
        {
            CommonContract.RequiresArgumentNotNull(group != null, nameof(group));

            TeamFilter teamFilter = (TeamFilter)group;

            // Reports a change when the base state does or when any of the seven recorded values
            // differs from the filter's current one.
            return base.IsChanged(group) ||
                LeagueId != teamFilter.LeagueId ||
                SeasonId != teamFilter.SeasonId ||
                CompetitionId != teamFilter.CompetitionId ||
                DivisionId != teamFilter.DivisionId ||
                ConferenceId != teamFilter.ConferenceId ||
                TeamId != teamFilter.TeamId ||
                Defensive != teamFilter.Defensive;
        }
    }
}
