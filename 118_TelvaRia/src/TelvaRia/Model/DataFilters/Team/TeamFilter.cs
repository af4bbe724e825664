/*
 * Holds a team selection (league, season, competition, division, conference, team, team division
 * and the defensive flag) as a single-facet filter. The values live in TeamFilterFacet, and the
 * filter's properties forward reads and writes to it. A team is given either by one TeamId or by a
 * separate list set through SetTeamsIds, and the code refuses to hold both at once. RestoreState
 * applies a snapshot and signals WholeModelUpdated, Load applies persisted state, and Reset clears
 * the facet and signals ModelReset. After BeginEdit, changes to key properties raise IsChanged and
 * IsValid again.
 */
using TelvaRia.Model.DataFilters.Persistance;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using ReactiveUI;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.Extensions;
using TelvaRia.Model.Utils;
using Pelberia.Common;
using Pelberia.Filtering;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Subjects;

namespace TelvaRia.Model.DataFilters.Team
{
    public class TeamFilter : SingleFacetFilter<TeamFilter>, ICBoxFilter
    {
        /// <summary>
        /// Sole facet of this filter, added to the base facet list in the constructor, and the
        /// actual store behind the id and Defensive properties below.
        /// </summary>
        public TeamFilterFacet Facet { get; } = new TeamFilterFacet();

        /// <summary>
        /// Multi-team list used instead of TeamId and kept mutually exclusive with it by
        /// ValidateTeamsIds; only SetTeamsIds and ClearTeamsIds change it.
        /// </summary>
        private List<EntityId> _teamsIds = new List<EntityId>();

        public TeamFilter() : base()
        {
            _allFacets.Add(Facet);
        }

        public override string Name => "Team";

        public EntityId LeagueId
        {
            get => Facet.LeagueId;
            // Passes the current value, the new one and a setter that writes into the facet, so
            // the value is held by the facet while the notification is raised under this filter's
            // LeagueId; the other forwarding properties use the same pattern.
            set { this.RaiseAndSetIfChanged(LeagueId, value, (newValue) => Facet.LeagueId = newValue, nameof(LeagueId)); }
        }

        public EntityId SeasonId
        {
            get => Facet.SeasonId;
            set { this.RaiseAndSetIfChanged(SeasonId, value, (newValue) => Facet.SeasonId = newValue, nameof(SeasonId)); }
        }

        public EntityId CompetitionId
        {
            get => Facet.CompetitionId;
            set { this.RaiseAndSetIfChanged(CompetitionId, value, (newValue) => Facet.CompetitionId = newValue, nameof(CompetitionId)); }
        }

        public EntityId DivisionId
        {
            get => Facet.DivisionId;
            set { this.RaiseAndSetIfChanged(DivisionId, value, (newValue) => Facet.DivisionId = newValue, nameof(DivisionId)); }
        }

        public EntityId ConferenceId
        {
            get => Facet.ConferenceId;
            set { this.RaiseAndSetIfChanged(ConferenceId, value, (newValue) => Facet.ConferenceId = newValue, nameof(ConferenceId)); }
        }

        public EntityId TeamId
        {
            get => Facet.TeamId;
            set
            {
                // The check runs before assignment: a non-empty id while the teams list has
                // entries throws InvalidOperationException and nothing is stored, while an empty
                // id always passes.
                ValidateTeamsIds(value, _teamsIds);
                this.RaiseAndSetIfChanged(TeamId, value, (newValue) => Facet.TeamId = newValue, nameof(TeamId));
            }
        }

        public EntityId TeamDivisionId
        {
            get => Facet.TeamDivisionId;
            set { this.RaiseAndSetIfChanged(TeamDivisionId, value, (newValue) => Facet.TeamDivisionId = newValue, nameof(TeamDivisionId)); }
        }

        public IReadOnlyCollection<EntityId> TeamsIds
        {
            get
            {
                // Precedence is the explicit list, then TeamId wrapped in a one-element
                // collection, else an empty array; e.g. an empty list with TeamId 5 gives {5}, and
                // both empty gives an empty array.
                if (_teamsIds.Any())
                {
                    return _teamsIds;
                }

                if (!TeamId.IsEmpty)
                {
                    return [TeamId];
                }

                return Array.Empty<EntityId>();
            }
        }

        public bool Defensive
        {
            get => Facet.Defensive;
            set { this.RaiseAndSetIfChanged(Defensive, value, (newValue) => Facet.Defensive = newValue, nameof(Defensive)); }
        }

        private ISubject<Unit> _wholeModelUpdatedSubject;
        public IObservable<Unit> WholeModelUpdated
        {
            get
            {
                if (_wholeModelUpdatedSubject == null)
                {
                    // Created on first read and delivering on RxApp.MainThreadScheduler; until
                    // something reads this property the subject does not exist, so RestoreState's
                    // signal is skipped.
                    _wholeModelUpdatedSubject = new ScheduledSubject<Unit>(RxApp.MainThreadScheduler);
                }
                return _wholeModelUpdatedSubject;
            }
        }

        private ISubject<Unit> _modelResetSubject;
        public IObservable<Unit> ModelReset
        {
            get
            {
                if (_modelResetSubject == null)
                {
                    // Created lazily in the same way, so Reset signals only once something has
                    // read this property.
                    _modelResetSubject = new ScheduledSubject<Unit>(RxApp.MainThreadScheduler);
                }
                return _modelResetSubject;
            }
        }

        /// <summary>
        /// Empty unless league, season and at least one team are all set; a missing
        /// competition, division or conference does not make it empty.
        /// </summary>
        public override bool IsEmpty => LeagueId == default || SeasonId == default || !HasTeam;

        /// <summary>
        /// Satisfied by a single TeamId or by a non-empty TeamsIds list.
        /// </summary>
        private bool HasTeam => TeamId != default || TeamsIds != null && TeamsIds.Any();

        /// <summary>
        /// Unlike IsEmpty, this requires the single TeamId, so a filter holding only a teams list
        /// is non-empty but not valid.
        /// </summary>
        public override bool IsValid => LeagueId != default && SeasonId != default && TeamId != default;

        /// <summary>
        /// Applies the snapshot through the public setters, so each raises its notification and
        /// TeamId goes through the teams-list check; TeamDivisionId is not in the snapshot and
        /// stays as it is.
        /// </summary>
        public void RestoreState(TeamFilterState state)
        {
            LeagueId = state.LeagueId;
            SeasonId = state.SeasonId;
            CompetitionId = state.CompetitionId;
            DivisionId = state.DivisionId;
            ConferenceId = state.ConferenceId;
            TeamId = state.TeamId;
            Defensive = state.Defensive;

            // Signals once, after every value is in place.
            _wholeModelUpdatedSubject?.OnNext(Unit.Default);
        }

        public override void BeginEdit()
        {
            base.BeginEdit();

            // Runs after base.BeginEdit; every subscription made here is stored in
            // _editDisposables.
            SubscribeChangeAndValidationTriggers();
        }

        public override void Reset()
        {
            // Writes the facet directly, bypassing this filter's setters: no TeamId check runs and
            // no notification is raised under the filter's property names. TeamDivisionId and the
            // teams list are not touched.
            Facet.LeagueId = default;
            Facet.SeasonId = default;
            Facet.CompetitionId = default;
            Facet.DivisionId = default;
            Facet.ConferenceId = default;
            Facet.TeamId = default;
            Facet.Defensive = false;

            _modelResetSubject?.OnNext(Unit.Default);
        }

        public override IFilterFacetGroupState<HeatMapShot> GetState() => new TeamFilterState(this);

        public override void Save(DataFiltersSelectionState state)
        {
            state.Team = TeamFilterSelectionState.Create(this);
        }

        public override ISelectionState GetFilterSelectionState(DataFiltersSelectionState filtersState)
        {
            return filtersState.Team;
        }

        public override void Load(DataFiltersSelectionState state)
        {
            var source = state.Team;
            // If no team was saved, the current values stay as they are.
            if (source == null) return;

            LeagueId = source.LeagueId;
            SeasonId = source.SeasonId;
            // The persisted competition, division, conference and team division ids are nullable
            // and are converted with GetNotNullableValue before they reach the setters.
            CompetitionId = source.CompetitionId.GetNotNullableValue();
            DivisionId = source.DivisionId.GetNotNullableValue();
            ConferenceId = source.ConferenceId.GetNotNullableValue();
            // Throws through the TeamId check if a teams list is currently set and the saved
            // TeamId is non-empty.
            TeamId = source.TeamId;
            TeamDivisionId = source.TeamDivisionId.GetNotNullableValue();
            Defensive = source.Defensive;
        }

        public void SetTeamsIds(IReadOnlyCollection<EntityId> teamsIds)
        {
            // Clearing comes first, so on a throw the filter is left with an empty list rather
            // than the old one.
            _teamsIds.Clear();
            ValidateTeamsIds(TeamId, teamsIds);
            _teamsIds.AddRange(teamsIds);
        }

        public void ClearTeamsIds()
        {
            _teamsIds.Clear();
        }

        private void ValidateTeamsIds(EntityId teamId, IReadOnlyCollection<EntityId> teamsIds)
        {
            // Fails only when both are populated: TeamId 5 with list {7} throws, while an empty
            // TeamId with {7}, or TeamId 5 with an empty list, passes.
            if (!teamId.IsEmpty && teamsIds.Any())
            {
                throw new InvalidOperationException("Filter can have populated TeamId either TeamsIds, never both.");
            }
        }

        private void SubscribeChangeAndValidationTriggers()
        {
            // Only these five properties trigger the notifications; division, conference and team
            // division changes do not.
            SubscribeChangeAndValidationChange(model => model.LeagueId);
            SubscribeChangeAndValidationChange(model => model.SeasonId);
            SubscribeChangeAndValidationChange(model => model.CompetitionId);
            SubscribeChangeAndValidationChange(model => model.TeamId);
            SubscribeChangeAndValidationChange(model => model.Defensive);
        }

        private void SubscribeChangeAndValidationChange<TValue>(System.Linq.Expressions.Expression<Func<TeamFilter, TValue>> property)
        {
            // The handler ignores the new value and only announces IsChanged and IsValid again.
            var disposable = this.ObservableForProperty(property)
                .Subscribe(_ =>
                {
                    // Notify that filter changed and current validation state.
                    this.RaisePropertyChanged(nameof(IsChanged));
                    this.RaisePropertyChanged(nameof(IsValid));
                });
            _editDisposables.Add(disposable);
        }
    }
}
