/*
 * Describes the built-in "Cumulative Box Score" report: a fixed key and display name, sorting
 * switched on, and two ranked placeholders built by the injected placeholder factory. GetTags does
 * no asynchronous work; on every call it wraps a new array in a completed task.
 */
using TelvaRia.Core.Extensions;
using TelvaRia.Core.Enums;

namespace TelvaRia.Core.Services.Tags.BuiltinReports;

public class CumulativeBoxScoreReportTagFactory : ICustomReportTagFactory
{
    private readonly ICumulativeBoxScoreTagsPlaceholderFactory _tagsPlaceholderFactory;

    public CumulativeBoxScoreReportTagFactory(ICumulativeBoxScoreTagsPlaceholderFactory tagsPlaceholderFactory)
    {
        _tagsPlaceholderFactory = tagsPlaceholderFactory;
    }

    public string GetKey()
    {
        return "CumulativeBoxScore";
    }

    public string GetName()
    {
        return "Cumulative Box Score";
    }

    public bool GetIsSortingEnabled()
    {
        return true;
    }

    public Task<IReadOnlyCollection<RankedTagPlaceholder>> GetTags()
    {
        // The main placeholder gets PlaceholderRank.Zero. The free-throw placeholder takes
        // whatever rank the extension uses when none is passed.
        return Task.FromResult<IReadOnlyCollection<RankedTagPlaceholder>>(new[]
        {
            _tagsPlaceholderFactory.CreateMain()
                .ToRankedPlaceholder(PlaceholderRank.Zero),
            _tagsPlaceholderFactory.CreateNonPossessionFreeThrow()
                .ToRankedPlaceholder()
        });
    }
}
