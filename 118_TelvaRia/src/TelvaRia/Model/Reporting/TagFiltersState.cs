using TelvaRia.Model.DataFilters.Expressions;

namespace TelvaRia.Model.Reporting;

/// <summary>
/// The tag a report row stands for, sent to the tag query builder to open it for editing.
/// </summary>
public class TagFiltersState : ITagFilterState
{
    public TagFiltersState(TagPlaceholder tag)
    {
        Tag = tag;
    }

    public TagPlaceholder Tag { get; }
}
