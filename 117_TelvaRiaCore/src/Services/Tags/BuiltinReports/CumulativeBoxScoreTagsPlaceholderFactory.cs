/*
 * Builds the two tag placeholders of the cumulative box score report from query-string filters on
 * the play field. CreateMain selects field-goal-attempt plays and asks for additional stats.
 * CreateNonPossessionFreeThrow combines a non-possession play filter with a free-throw-attempt
 * condition and marks the placeholder for the secondary generation stage.
 */
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Possession;
using TelvaRia.Model.Reporting;

namespace TelvaRia.Core.Services.Tags.BuiltinReports;

public class CumulativeBoxScoreTagsPlaceholderFactory : ICumulativeBoxScoreTagsPlaceholderFactory
{
    private readonly IPlaceholderFactory _placeholderFactory;

    public CumulativeBoxScoreTagsPlaceholderFactory(
        IPlaceholderFactory placeholderFactory)
    {
        _placeholderFactory = placeholderFactory;
    }

    public TagPlaceholder CreateMain()
    {
        IFilter possessionFilter = GetPossessionFilter(PossessionFilterItem.FgAttempt);

        var possessionAllPlaceholder = _placeholderFactory.GetTagPlaceholder("Cumulative Box Score", possessionFilter);
        // Set after creation, so it overrides whatever value GetTagPlaceholder assigned.
        possessionAllPlaceholder.WithAdditionalStats = true;
        return possessionAllPlaceholder;
    }
    
    public TagPlaceholder CreateNonPossessionFreeThrow()
    {
        IFilter possessionFilter = GetPossessionFilter(PossessionFilterItem.NonPossession);

        var conditionsFilter = new QueryStringFilterBuilder()
            .WithEqual("ftattempt", "gt", 0)
            .Build();
        
        // The two filters are joined with And, so an event must be a non-possession play and also
        // satisfy ftattempt gt 0.
        return _placeholderFactory.GetTagPlaceholder("Non Possessions Free Throws",
            LogicalOperator.And, ExpressionGrouping.None, ReportGenerationStageType.Secondary,
            new IFilter[] { possessionFilter, conditionsFilter });
    }

    private IFilter GetPossessionFilter(PossessionFilterItem filterItem)
    {
        return new QueryStringFilterBuilder()
            .WithEqual("play", filterItem)
            .Build();
    }
}
