/*
 * A TagPlaceholder that also carries a PlaceholderRank, which can only be set through the
 * constructor and is read-only afterwards.
 */
using TelvaRia.Core.Enums;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.Reporting;

namespace TelvaRia.Core.Services.Tags;

public class RankedTagPlaceholder : TagPlaceholder
{
    /// <summary>
    /// Copies each argument into the inherited TagPlaceholder properties; arbitraryOrderNumber may
    /// be null.
    /// </summary>
    public RankedTagPlaceholder(PlaceholderRank rank, string name, ReportExpression reportExpression,
        ExpressionGrouping grouping, ReportGenerationStageType stageType, bool withAdditionalStats, int? arbitraryOrderNumber)
    {
        Rank = rank;
        Name = name;
        ReportExpression = reportExpression;
        Grouping = grouping;
        GenerationStageType = stageType;
        WithAdditionalStats = withAdditionalStats;
        ArbitraryOrderNumber = arbitraryOrderNumber;
    }

    public PlaceholderRank Rank { get; }
}
