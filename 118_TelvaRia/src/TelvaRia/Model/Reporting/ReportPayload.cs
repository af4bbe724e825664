using TelvaRia.Model.DataFilters.Expressions;

namespace TelvaRia.Model.Reporting;

/// <summary>
/// What one report request asks the data server for: the team and, per tag, its report expressions.
/// </summary>
public class ReportPayload
{
    public EntityId TeamId { get; set; }

    public List<TagPayload> TagPayloads { get; } = new();
}

/// <summary>
/// The report expressions of one tag (root expression first), with the tag they belong to.
/// </summary>
public class TagPayload
{
    public TagPayload(List<ReportExpressionDescriptor> expressions, TagPlaceholder tagPlaceholder)
    {
        Expressions = expressions;
        TagPlaceholder = tagPlaceholder;
    }

    public List<ReportExpressionDescriptor> Expressions { get; }

    public TagPlaceholder TagPlaceholder { get; }
}

/// <summary>
/// One report payload per composite filter (e.g. compared filter sets), in order.
/// </summary>
public class MultiReportPayload
{
    public MultiReportPayload(IReadOnlyList<ReportPayload> items)
    {
        Items = items;
    }

    public IReadOnlyList<ReportPayload> Items { get; }
}
