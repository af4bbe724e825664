/*
 * Maps each filter type to the converter type that turns it into a string query, all set up once
 * in the constructor. The single shared Instance is created by the static initializer, and the
 * internal constructor keeps other assemblies from creating more. Composite converters such as the
 * half-court defense one create their child converters themselves, and the child filters are also
 * registered here in their own right.
 */
using TelvaRia.Model.DataFilters.Games;
using TelvaRia.Model.DataFilters.OutOfBounds;
using TelvaRia.Model.DataFilters.PeriodTime;
using TelvaRia.Model.DataFilters.TagAuthors;
using TelvaRia.Model.DataFilters.Team;

namespace TelvaRia.Model.DataFilters.Expressions.Converters
{
    public sealed class DataFilterStringExpressionConverterFactory : DataFilterExpressionConverterFactory<DataFilterStringExpression>
    {
        internal DataFilterStringExpressionConverterFactory()
        {
            Register<TeamFilter, TeamFilterExpressionConverter>();
            Register<Possession.PossessionFilter, ShotTypes.PossessionFilterExpressionConverter>();
            // Both lineup filters share one generic converter, closed over each filter type.
            Register<Lineup.OffensiveLineupFilter, Lineup.LineupFilterExpressionConverter<Lineup.OffensiveLineupFilter>>();
            Register<Lineup.DefensiveLineupFilter, Lineup.LineupFilterExpressionConverter<Lineup.DefensiveLineupFilter>>();
            Register<BallHandlers.BallHandlersFilter, BallHandlers.BallHandlersFilterExpressionConverter>();
            // This converter sits in the DerivedFromAfterPass namespace although it handles the
            // drive-directions filter. PlaysAndRootsExpressionConverter has no entry here and is
            // reached only through this converter.
            Register<PlayTypesDriveDirections.PlayTypesDriveDirectionsFilter, DerivedFromAfterPass.PlayTypesDriveDirectionsExpressionConverter>();
            Register<ShotResults.ShotResultsFilter, ShotResults.ShotResultsFilterExpressionConverter>();
            Register<ShotDistances.BespokeShotDistancesFilter, ShotDistances.BespokeShotDistancesFilterExpressionConverter>();
            Register<ShotDistances.ShotDistancesFilter, ShotDistances.ShotDistancesFilterExpressionConverter>();
            Register<ShotTypes.ShotTypesFilter, ShotTypes.ShotTypesFilterExpressionConverter>();
            Register<GamesFilter, GamesFilterExpressionConverter<GamesFilter>>();
            Register<GamesComparisonFilter, GamesFilterExpressionConverter<GamesComparisonFilter>>();
            Register<Opponents.OpponentsFilter, Opponents.OpponentsFilterExpressionConverter>();
            Register<PrimaryDefenders.PrimaryDefendersFilter, PrimaryDefenders.PrimaryDefendersFilterExpressionConverter>();
            // The composite and its two children each have their own entry, so the group and a
            // single child are both mapped.
            Register<DefenseHalfCourt.DefenseHalfCourtFilter, DefenseHalfCourt.DefenseHalfCourtExpressionConverter>();
            Register<DefenseHalfCourt.DefenseFilter, DefenseHalfCourt.DefenseFilterExpressionConverter>();
            Register<DefenseHalfCourt.DoubleTrapFilter, DefenseHalfCourt.DoubleTrapFilterExpressionConverter>();

            // These two entries are keyed by interfaces rather than by concrete filter classes.
            Register<PlayTypes.IPlayTypeFilter, PlayTypes.PlayTypesFilterExpressionConverter>();
            Register<PlayTypes.IPlayTypeGroupFilter, PlayTypes.PlayTypeGroupFilterExpressionConverter>();
            Register<PeriodTimeFilter, PeriodTimeFilterExpressionConverter>();
            Register<Spread.SpreadFilter, Spread.SpreadFilterExpressionConverter>();
            // Tag authors map to the generic empty converter rather than to a converter of their
            // own.
            Register<TagAuthorsFilter, EmptyFilterExpressionConverter<TagAuthorsFilter>>();
            Register<CustomerTag.CustomerTag, CustomerTag.CustomerTagExpressionConverter>();
            Register<OutOfBoundsTypesFilter, OutOfBoundsTypesFilterExpressionConverter>();
            Register<Players.PlayersFilter, Players.PlayersFilterExpressionConverter>();
            Register<DerivedFromAfterPass.DerivedFromAfterPassFilter, DerivedFromAfterPass.DerivedFromAfterPassExpressionConverter>();
            // Generic and query-string filters share the generic converter, closed over each type.
            Register<Generic.GenericFilter, Generic.GenericFilterExpressionConverter<Generic.GenericFilter>>();
            Register<Generic.QueryStringFilter, Generic.GenericFilterExpressionConverter<Generic.QueryStringFilter>>();
        }

        /// <summary>
        /// Created once when the class is first used; every caller shares this one factory.
        /// </summary>
        public static readonly DataFilterStringExpressionConverterFactory Instance = new DataFilterStringExpressionConverterFactory();

    }
}
