/*
 * Converts legacy filter entities into the current filter selection states, one method per filter
 * kind. Most methods take the team filter selection so that the result can be resolved against a
 * team. Methods returning Task may do asynchronous work and the others finish synchronously.
 * LegacyTagsStateConverter uses every method here except ConvertFiltersState, always passing
 * single-element arrays to the array-taking ones.
 */
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.DataFilters.Persistance.Tags;
using TelvaRia.Model.DataFilters.PrimaryDefenders;
using TelvaRia.Model.Legacy.DataFilters.Persistance;

namespace TelvaRia.Data.Legacy.Services;

public interface ILegacyFiltersStateConverter
{
    /// <summary>
    /// Converts a whole legacy GamesFilter into one combined DataFiltersSelectionState.
    /// </summary>
    Task<DataFiltersSelectionState> ConvertFiltersState(GamesFilter sourceFilter);

    ShotTypesFilterSelectionState ConvertToShotTypesFilter(ShotType[] sourceFilter);

    /// <summary>
    /// LegacyTagsStateConverter passes false for trackers flagged Defensive and true for all
    /// others.
    /// </summary>
    Task<LineupFilterSelectionState> ConvertToLineupFilter(
        LineupTracker[] lineupTrackers,
        TeamFilterSelectionState teamFilter,
        bool isOffensive
    );

    Task<BallHandlersFilterSelectionState> ConvertToBallHandlersFilter(
        BallHandler[] lineupTrackers,
        TeamFilterSelectionState teamFilter
    );

    GenericFilterSelectionState ConvertToGenericFilterState(PlayTypeEntity playTypeEntity);

    GenericFilterSelectionState ConvertToGenericFilterState(
        CompositePlayTypeEntity compositePlayTypeEntity
    );

    GenericFilterSelectionState ConvertToGenericFilterState(
        GenericFilterEntity genericFilterEntity
    );

    BespokeShotDistancesFilterSelectionState ConvertToShotDistancesFilter(
        ShotDistance sourceFilter
    );

    ShotResultsFilterSelectionState ConvertToShotResultsFilter(PlayResult sourceFilter);

    /// <summary>
    /// Takes a numeric game id; LegacyTagsStateConverter gets it by parsing the entity's string Id.
    /// </summary>
    Task<GamesFilterSelectionState> ConvertToGamesFilter(
        uint gameIid,
        TeamFilterSelectionState teamFilter
    );

    Task<PrimaryDefendersFilterSelectionState> ConvertToPrimaryDefendersFilter(
        DefensivePlayerFilterEntity player,
        TeamFilterSelectionState teamFilter
    );

    PeriodTimeFilterSelectionState ConvertToPeriodTimeFilter(
        PeriodFilterEntity filterEntity,
        TeamFilterSelectionState teamFilter
    );

    SpreadFilterSelectionState ConvertToSpreadFilter(
        SpreadFilterEntity filterEntity,
        TeamFilterSelectionState teamFilter
    );

    /// <summary>
    /// Returns a tag state rather than a filter selection, and LegacyTagsStateConverter hands it
    /// back directly as the tag filter.
    /// </summary>
    Task<CustomerTagState> ConvertToCustomerTagFilter(
        Tag customerTagEntity,
        TeamFilterSelectionState teamFilter
    );
}
