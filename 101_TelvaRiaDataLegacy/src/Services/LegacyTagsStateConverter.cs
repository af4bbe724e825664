/*
 * Converts legacy tag placeholders, each a named tree of legacy report expressions, into current
 * tag placeholder states. ConvertTagsState walks the list in order. ConvertExpression recurses
 * through binary nodes and sends each constant leaf to ConvertConstantExpression. That method
 * reduces the leaf's entity to a single data filter entity, then either returns a customer tag
 * state or wraps a DataFiltersSelectionState with one filter set, plus a key naming that filter.
 * Every per-filter conversion goes to the injected ILegacyFiltersStateConverter, and the team
 * filter is passed unchanged to every level.
 */
using TelvaRia.Model.Reporting;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.DataFilters.Persistance.Tags;
using TelvaRia.Model.Legacy.DataFilters.Persistance;
using IFilterEntity = TelvaRia.Model.Legacy.DataFilters.Persistance.IFilterEntity;

namespace TelvaRia.Data.Legacy.Services;

public class LegacyTagsStateConverter : ILegacyTagsStateConverter
{
    private readonly ILegacyFiltersStateConverter _filtersStateConverter;

    public LegacyTagsStateConverter(ILegacyFiltersStateConverter filtersStateConverter)
    {
        _filtersStateConverter = filtersStateConverter;
    }

    public async Task<TagPlaceholderState[]> ConvertTagsState(
        List<ExpressionPlaceholder> expressionPlaceholders,
        TeamFilterSelectionState teamFilter
    )
    {
        // Placeholders are awaited one at a time, so the output keeps the input order and has
        // exactly one entry per placeholder; an empty list gives an empty array.
        List<TagPlaceholderState> tagPlaceholders = [];
        foreach (var placeholder in expressionPlaceholders)
        {
            tagPlaceholders.Add(
                new TagPlaceholderState
                {
                    Name = placeholder.Name,
                    ReportExpression = await ConvertExpression(
                        placeholder.Expression,
                        teamFilter
                    ),
                }
            );
        }

        return [.. tagPlaceholders];
    }

    private async Task<ExpressionBaseState> ConvertExpression(
        IReportExpression expressionState,
        TeamFilterSelectionState teamFilter
    )
    {
        // Only the two legacy expression kinds are handled; a null or any other expression throws,
        // which aborts the whole ConvertTagsState call.
        switch (expressionState)
        {
            case ConstantExpressionLegacy<IFilterEntity> constantExpression:
                return new ConstantExpressionState
                {
                    Value = await ConvertConstantExpression(constantExpression, teamFilter),
                    IsGroup = expressionState.IsGroup,
                };

            // Left is converted fully before Right. Any operator other than Or becomes And, so an
            // Or node maps to LogicalOperator.Or and every other operator maps to
            // LogicalOperator.And.
            case BinaryExpressionLegacy binaryExpression:
                return new BinaryExpressionState
                {
                    Left = await ConvertExpression(binaryExpression.Left, teamFilter),
                    Right = await ConvertExpression(binaryExpression.Right, teamFilter),
                    Operator = binaryExpression.Op == Operator.Or
                        ? LogicalOperator.Or
                        : LogicalOperator.And,
                    IsGroup = binaryExpression.IsGroup,
                };

            default:
                throw new ArgumentException("Not supported expression state type");
        }
    }

    private async Task<ITagFilterState?> ConvertConstantExpression(
        ConstantExpressionLegacy<IFilterEntity> expressionWithFilter,
        TeamFilterSelectionState teamFilter
    )
    {
        // A constant whose entity yields no data filter entity gives a null Value on the
        // ConstantExpressionState instead of an error.
        SynergyDataFilterEntity? filterEntity = ConvertToLegacyDataFiltersSelectionState(
            expressionWithFilter.Value
        );
        if (filterEntity is null)
        {
            return null;
        }

        // Customer tags are checked before the general conversion and bypass the
        // PelberiaTagDataFilterState wrapper entirely.
        if (filterEntity is Tag customerTag)
        {
            return await _filtersStateConverter.ConvertToCustomerTagFilter(
                customerTag,
                teamFilter
            );
        }

        PelberiaTagDataFilterState tagFilterState = new();
        // Filter and FilterKey are copied as returned, including the all-null tuple for
        // unrecognized entities.
        var (filter, filterKey) = await ConvertToDataFiltersSelectionState(
            filterEntity,
            teamFilter
        );
        tagFilterState.Filter = filter;
        tagFilterState.FilterKey = filterKey;
        return tagFilterState;
    }

    /// <summary>
    /// A composite keeps only its first SynergyDataFilterEntity and drops the rest. A composite
    /// with none, or an entity of any other kind, yields null.
    /// </summary>
    private SynergyDataFilterEntity? ConvertToLegacyDataFiltersSelectionState(
        IFilterEntity legacyIFilterEntity
    ) =>
        legacyIFilterEntity switch
        {
            CompositeFilterEntity compositeFilterEntity => compositeFilterEntity
                .Entities.OfType<SynergyDataFilterEntity>()
                .FirstOrDefault(),
            SynergyDataFilterEntity dataFilterEntity => dataFilterEntity,
            _ => null,
        };

    private async Task<(
        DataFiltersSelectionState Filter,
        string FilterKey
    )> ConvertToDataFiltersSelectionState(
        SynergyDataFilterEntity singleFilterEntity,
        TeamFilterSelectionState teamFilter
    )
    {
        // Each case fills exactly one property of a fresh selection state and returns the key
        // string naming that filter, so each tag filter carries a single filter.
        DataFiltersSelectionState result = new();

        switch (singleFilterEntity)
        {
            case ShotType shotType:
                // The array-taking converter methods always get a one-element array built from
                // this single entity.
                result.ShotTypes = _filtersStateConverter.ConvertToShotTypesFilter([shotType]);
                return (result, "ShotTypesFilter");

            case LineupTracker lineupTracker:
                // The Defensive flag picks both the target property and the key: true writes
                // DefensiveLineup with isOffensive false, and false writes OffensiveLineup with
                // isOffensive true.
                if (lineupTracker.Defensive)
                {
                    result.DefensiveLineup = await _filtersStateConverter.ConvertToLineupFilter(
                        [lineupTracker],
                        teamFilter,
                        false
                    );
                    return (result, "DefensiveLineupFilter");
                }

                result.OffensiveLineup = await _filtersStateConverter.ConvertToLineupFilter(
                    [lineupTracker],
                    teamFilter,
                    true
                );
                return (result, "OffensiveLineupFilter");

            case BallHandler ballHandler:
                result.BallHandlers = await _filtersStateConverter.ConvertToBallHandlersFilter(
                    [ballHandler],
                    teamFilter
                );
                return (result, "BallHandlersFilter");

            case PlayTypeEntity playTypeEntity:
                result.Generic = _filtersStateConverter.ConvertToGenericFilterState(
                    playTypeEntity
                );
                return (result, "GenericFilter");

            case CompositePlayTypeEntity compositePlayTypeEntity:
                result.Generic = _filtersStateConverter.ConvertToGenericFilterState(
                    compositePlayTypeEntity
                );
                return (result, "GenericFilter");

            // Assigns into the ShotDistances object that the new state already holds, rather than
            // replacing ShotDistances itself.
            case ShotDistance shotDistance:
                result.ShotDistances.BespokeShotDistances =
                    _filtersStateConverter.ConvertToShotDistancesFilter(shotDistance);
                return (result, "BespokeShotDistancesFilter");

            case PlayResult playResult:
                result.ShotResults = _filtersStateConverter.ConvertToShotResultsFilter(
                    playResult
                );
                return (result, "ShotResultsFilter");

            // uint.Parse throws on an Id that is not a plain non-negative integer within uint
            // range. For example, "-1" or "abc" fails, and the exception escapes the whole
            // conversion.
            case GameFilterEntity gameFilterEntity:
                result.Games = await _filtersStateConverter.ConvertToGamesFilter(
                    uint.Parse(gameFilterEntity.Id),
                    teamFilter
                );
                return (result, "GamesFilter");

            case DefensivePlayerFilterEntity defensivePlayerFilterEntity:
                result.PrimaryDefenders =
                    await _filtersStateConverter.ConvertToPrimaryDefendersFilter(
                        defensivePlayerFilterEntity,
                        teamFilter
                    );
                return (result, "PrimaryDefendersFilter");

            case PeriodFilterEntity periodFilterEntity:
                result.PeriodTime = _filtersStateConverter.ConvertToPeriodTimeFilter(
                    periodFilterEntity,
                    teamFilter
                );
                return (result, "PeriodTimeFilter");

            case SpreadFilterEntity spreadFilterEntity:
                result.Spread = _filtersStateConverter.ConvertToSpreadFilter(
                    spreadFilterEntity,
                    teamFilter
                );
                return (result, "SpreadFilter");

            // Play-type, composite play-type and generic entities all land in the Generic property
            // under the same "GenericFilter" key.
            case GenericFilterEntity genericFilterEntity:
                result.Generic = _filtersStateConverter.ConvertToGenericFilterState(
                    genericFilterEntity
                );
                return (result, "GenericFilter");

            // An unrecognized entity type returns a tuple with both Filter and FilterKey null
            // rather than throwing.
            default:
                return default;
        }
    }
}
