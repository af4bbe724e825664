/*
 * Exposes the built-in "Games" report, whose key and name are both "Games", with sorting enabled.
 * It has a single placeholder, the overall games count, ranked Zero. GetTags returns an already
 * completed task holding a fresh one-element array.
 */
using TelvaRia.Core.Enums;
using TelvaRia.Core.Extensions;

namespace TelvaRia.Core.Services.Tags.BuiltinReports;

public class GamesReportTagFactory : IGamesReportTagFactory, ICustomReportTagFactory
{
    private readonly IGamesPlaceholderFactory _tagsPlaceholderFactory;

    public GamesReportTagFactory(IGamesPlaceholderFactory tagsPlaceholderFactory)
    {
        _tagsPlaceholderFactory = tagsPlaceholderFactory;
    }

    public string GetKey()
    {
        return "Games";
    }

    public string GetName()
    {
        return "Games";
    }

    public bool GetIsSortingEnabled()
    {
        return true;
    }

    public Task<IReadOnlyCollection<RankedTagPlaceholder>> GetTags()
    {
        return Task.FromResult<IReadOnlyCollection<RankedTagPlaceholder>>(new[]
        {
            _tagsPlaceholderFactory.CreateOverallGames()
                .ToRankedPlaceholder(PlaceholderRank.Zero),
        });
    }
}
