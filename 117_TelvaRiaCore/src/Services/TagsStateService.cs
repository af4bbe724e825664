/*
 * Converts report tag expressions into persistable state objects and rebuilds them from that
 * state. GetState walks the expression tree recursively, turning each constant leaf into a
 * data-filter or customer-tag state and each binary node into an operator with two child states.
 * RestoreFromState walks the state tree the same way. It recreates data filters through the filter
 * factory by their registration key, gives them a team context, populates their facets and then
 * loads the saved selection. Any node or tag type outside these cases raises ArgumentException.
 */
using TelvaRia.Model.Reporting;
using System;
using System.Threading.Tasks;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.CustomerTag;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.DataFilters.Persistance.Tags;
using TelvaRia.Model.DataFilters.Team;
using TelvaRia.Model.Extensions;
using TelvaRia.Core.Extensions;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Data.Services.Facets;

namespace TelvaRia.Core.Services;

public class TagsStateService : ITagsStateService
{
    private readonly IDataFiltersFactory _dataFiltersFactory;
    private readonly IFilterFacetsServiceFactory _filterFacetsServiceFactory;
    private readonly IAppliedFilterStateProvider _appliedFilterStateProvider;

    public TagsStateService(
        IDataFiltersFactory dataFiltersFactory,
        IFilterFacetsServiceFactory filterFacetsServiceFactory,
        IAppliedFilterStateProvider appliedFilterStateProvider)
    {
        _dataFiltersFactory = dataFiltersFactory;
        _filterFacetsServiceFactory = filterFacetsServiceFactory;
        _appliedFilterStateProvider = appliedFilterStateProvider;
    }

    #region ITagsToStateMapper

    /// <inheritdoc />
    public ExpressionBaseState GetState(ReportExpression expression)
    {
        // Only constant and binary expressions are handled; the group flag is copied at both kinds
        // of node, so grouping survives the round trip.
        if (expression is ConstantExpression constantExpression)
        {
            var result = new ConstantExpressionState();
            result.IsGroup = expression.IsGroup;
            result.Value = BuildTagFilterState(constantExpression.Value);

            return result;
        }
        else if (expression is BinaryExpression binaryExpression)
        {
            var result = new BinaryExpressionState();
            result.IsGroup = expression.IsGroup;
            result.Operator = binaryExpression.Op;
            result.Left = GetState(binaryExpression.Left);
            result.Right = GetState(binaryExpression.Right);

            return result;
        }

        throw new ArgumentException("Not supported expression type");
    }

    private ITagFilterState BuildTagFilterState(IFilter filter)
    {
        // The data-filter check comes first, so an object implementing both interfaces is saved as
        // a data filter.
        if (filter is IDataFilter dataFilter)
        {
            return BuildTagFilterState(dataFilter);
        }
        else if (filter is ICustomerTag customerTag)
        {
            return BuildTagFilterState(customerTag);
        }

        throw new ArgumentException("Not supported filter type.");
    }

    private ITagFilterState BuildTagFilterState(IDataFilter filter)
    {
        var filtersState = new DataFiltersSelectionState();
        filter.Save(filtersState);

        // The registration key of the filter's runtime type is stored beside its selection, so
        // RestoreFromState can ask the factory for the same filter type.
        var result = new PelberiaTagDataFilterState()
        {
            Filter = filtersState,
            FilterKey = filter.GetType().GetFilterRegistrationKey()
        };

        return result;
    }

    private ITagFilterState BuildTagFilterState(ICustomerTag filter)
    {
        // The state object is created before Save, so the tag writes straight into result.Filter.
        var result = new CustomerTagState() { Filter = new CustomerTagDataState() };
        filter.Save(result.Filter);

        return result;
    }

    /// <inheritdoc />
    public async Task<ReportExpression> RestoreFromState(ExpressionBaseState expressionState)
    {
        if (expressionState is ConstantExpressionState constantExpression)
        {
            IFilter tag;

            if (constantExpression.Value is PelberiaTagDataFilterState synergyTagDataFilterState)
            {
                tag = await CreateTagFromState(synergyTagDataFilterState);
            }
            else if (constantExpression.Value is CustomerTagState customerTagState)
            {
                tag = await CreateTagFromState(customerTagState);
            }
            else
            {
                throw new ArgumentException("Not supported tag state type");
            }

            return new ConstantExpression(tag)
            {
                IsGroup = expressionState.IsGroup
            };
        }
        else if (expressionState is BinaryExpressionState binaryExpression)
        {
            LogicalOperator op = binaryExpression.Operator;
            // The left side is restored and awaited before the right, so facet loads for the two
            // sides run one after the other.
            ReportExpression leftExpression = await RestoreFromState(binaryExpression.Left);
            ReportExpression rightExpression = await RestoreFromState(binaryExpression.Right);
            return new BinaryExpression(op, leftExpression, rightExpression)
            {
                IsGroup = expressionState.IsGroup
            };
        }

        throw new ArgumentException("Not supported expression state type");
    }

    private async Task<IFilter> CreateTagFromState(PelberiaTagDataFilterState tagState)
    {
        return await CreateSingleTagFilterFromState(tagState.Filter, tagState.FilterKey);
    }

    private Task<IFilter> CreateTagFromState(CustomerTagState tagState)
    {
        // Customer tags are rebuilt synchronously from their saved data, so an already completed
        // task is returned.
        return Task.FromResult<IFilter>(new CustomerTag(tagState.Filter));
    }

    private async Task<IDataFilter?> CreateSingleTagFilterFromState(
        DataFiltersSelectionState filtersState,
        string filterKey)
    {
        IDataFilter filter = _dataFiltersFactory.GetDataFilter(filterKey);
        IFilterFacetsService filterFacetsService = _filterFacetsServiceFactory.GetFilterFacetsService(filterKey);

        // Read each time a tag is restored, but used only when the saved state carries no team of
        // its own.
        TeamFilter currentTeamFilter = _appliedFilterStateProvider.ApplyTeamFilter.GetCurrentTeamFilter();
        ITeamSelection teamContext = GetTeamContext(filter, filtersState, currentTeamFilter);
        // The team context is set before PopulateFilter and Load, so both later calls see the
        // filter already bound to that team.
        if (filter is ITeamDependentDataFilter teamDependentDataFilter)
        {
            teamDependentDataFilter.TeamContext = teamContext;
        }

        await filterFacetsService.PopulateFilter(filter, teamContext);

        // The saved selection is loaded only after the facets are populated for the team context.
        filter.Load(filtersState);

        return filter;
    }

    /// <summary>
    /// Gets team context. Try to read from filter save state, if not exists - get from default filter
    /// </summary>
    private ITeamSelection GetTeamContext(
        IDataFilter filter,
        DataFiltersSelectionState filtersState,
        TeamFilter currentTeamFilter)
    {
        // A team saved in the filter's own selection state wins; otherwise the currently applied
        // team filter supplies the context. For example, a tag saved with a team keeps that team
        // even after the applied team changes.
        if (filter.GetFilterSelectionState(filtersState) is ITeamDependentSelectionState teamDependentSelectionState &&
            teamDependentSelectionState.Team is not null)
        {
            return new TeamSelectionAdapter(teamDependentSelectionState.Team);
        }

        return new TeamSelectionAdapter(currentTeamFilter);
    }
    #endregion
}
