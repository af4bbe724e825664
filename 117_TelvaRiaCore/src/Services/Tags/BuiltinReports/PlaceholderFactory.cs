/*
 * Builds TagPlaceholder objects that wrap filters as report expressions. The enum-based methods
 * fetch a filter of the requested type from the facet service factory and mark its matching
 * visible facets as selected. They then pass the filter to the single-filter GetTagPlaceholder.
 * The multi-filter overloads wrap each filter in a SimpleExpressionViewModel and let the report
 * expression converter join them with the given logical operator, also setting grouping and
 * generation stage on the result.
 */
using Pelberia;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelvaRia.Core.Services.Reporting;
using TelvaRia.Core.Services.StateProvider.Tags;
using TelvaRia.Core.ViewModels.Tags.ExpressionBuilder;
using TelvaRia.Data.Extensions;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.Reporting;
using Pelberia.Common;
using ReportGenerationStageType = TelvaRia.Model.DataFilters.Expressions.ReportGenerationStageType;

namespace TelvaRia.Core.Services.Tags.BuiltinReports;

public class PlaceholderFactory : IPlaceholderFactory
{
    private readonly IFilterFacetsServiceFactory _facetServiceFactory;
    private readonly IReportExpressionConverter _expressionConverter;

    public PlaceholderFactory(IFilterFacetsServiceFactory filterFacetsServiceFactory, IReportExpressionConverter expressionConverter)
    {
        _facetServiceFactory = filterFacetsServiceFactory;
        _expressionConverter = expressionConverter;
    }

    /// <summary>
    /// Only facets whose model is an EnumEntity of TFiltrationType and whose value equals
    /// filtrationType get IsSelected set to true; facets of any other shape are left as fetched.
    /// </summary>
    public async Task<TagPlaceholder> CreateEnumBasedPlaceholder<TFilter, TFiltrationType>(TFiltrationType filtrationType, string name)
        where TFilter : IDataFilter, new()
        where TFiltrationType : Enum
    {
        var filter = await _facetServiceFactory.GetFilter<TFilter>();
        filter.VisibleFacets
            .OfType<ISelectableModel<EnumEntity<TFiltrationType>>>()
            .Where(p => p.Model.Value.Equals(filtrationType))
            .DoNow(p => p.IsSelected = true);
        return GetTagPlaceholder(name, filter);
    }

    /// <summary>
    /// A facet is selected when its value equals any of filtrationTypes, so with an empty array
    /// nothing is selected here and the filter goes out as fetched.
    /// </summary>
    public async Task<TagPlaceholder> CreateEnumBasedPlaceholder<TFilter, TFiltrationType>(string name, params TFiltrationType[] filtrationTypes)
        where TFilter : IDataFilter, new() where TFiltrationType : Enum
    {
        var filter = await _facetServiceFactory.GetFilter<TFilter>();
        filter.VisibleFacets
            .OfType<ISelectableModel<EnumEntity<TFiltrationType>>>()
            .Where(p => filtrationTypes.Any(ft => p.Model.Value.Equals(ft)))
            .DoNow(p => p.IsSelected = true);
        return GetTagPlaceholder(name, filter);
    }

    public TagPlaceholder GetTagPlaceholder(string name, IFilter filter)
    {
        // Operator is None because this is the only expression handed to the converter; Grouping
        // and GenerationStageType are not set, so they keep TagPlaceholder's defaults.
        var expression = new SimpleExpressionViewModel(new NoActionTagStateProvider(), filter, null)
        {
            Operator = LogicalOperator.None
        };
        var placeholder = new TagPlaceholder
        {
            ReportExpression = _expressionConverter.ConvertToReportExpression([expression]),
            Name = name
        };
        return placeholder;
    }

    /// <summary>
    /// Shorthand for the full overload with ExpressionGrouping.None and the AndGroups stage; for
    /// example, two filters with And become one expression list joined by And, with no grouping.
    /// </summary>
    public TagPlaceholder GetTagPlaceholder(string name, LogicalOperator op, params IFilter[] filters)
    {
        return GetTagPlaceholder(name, op, ExpressionGrouping.None, ReportGenerationStageType.AndGroups, filters);
    }


    public TagPlaceholder GetTagPlaceholder(string name, LogicalOperator op, ExpressionGrouping grouping,
        ReportGenerationStageType generationStageType, params IFilter[] filters)
    {
        var expressions = GetExpressions(filters);
        var placeholder = new TagPlaceholder
        {
            ReportExpression = _expressionConverter.ConvertToReportExpression(expressions, op),
            Name = name,
            Grouping = grouping,
            GenerationStageType = generationStageType
        };
        return placeholder;
    }

    private IReadOnlyCollection<SimpleExpressionViewModel> GetExpressions(IFilter[] filters)
    {
        // Each filter gets its own view model and state provider; the array keeps the order of
        // filters, which is the order the converter receives them in.
        return filters.Select(filter => new SimpleExpressionViewModel(new NoActionTagStateProvider(), filter, null))
            .ToArray();
    }
}
