using TelvaRia.Model.Reporting;

namespace TelvaRia.Model.DataFilters.Expressions;

public class TagPlaceholder
{
    public TagPlaceholder()
    {
        GenerationStageType = ReportGenerationStageType.Default;
    }

    public string Name { get; set; }

    public ReportGenerationStageType GenerationStageType { get; set; }

    /// <summary>
    /// For some placeholders (e.g. freeThrows) it is impossible to avoid lazy iterations over the same items multiple times.
    /// In such cases they will need information about grouping.
    /// </summary>
    public ExpressionGrouping Grouping { get; set; }

    /// <summary>
    /// Specifies whether a placeholder should generate additional stats or not.
    /// Additional stats are stats that are not used in the report generation, but may be generated for additional purposes.
    /// </summary>
    public bool WithAdditionalStats { get; set; }

    public ReportExpression ReportExpression { get; set; }

    /// <summary>
    /// Only derived types can set this; Clone carries it over.
    /// </summary>
    public int? ArbitraryOrderNumber { get; protected set; }

    /// <summary>
    /// ReportExpression must be set, since it is cloned. The result is always a plain
    /// TagPlaceholder, so GameId, Game and Competition of a GameTagPlaceholder are not copied.
    /// </summary>
    public TagPlaceholder Clone() =>
        new TagPlaceholder
        {
            Name = Name,
            ReportExpression = ReportExpression.Clone(),
            Grouping = Grouping,
            WithAdditionalStats = WithAdditionalStats,
            GenerationStageType = GenerationStageType,
            ArbitraryOrderNumber = ArbitraryOrderNumber,
        };

    public override string ToString() => Name;
}
