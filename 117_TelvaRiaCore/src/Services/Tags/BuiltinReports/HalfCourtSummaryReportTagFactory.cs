/*
 * Describes the Half Court Summary report: its key, its display name, sorting turned off, and a
 * tag list drawn from the half-court placeholder factory. GetTags feeds the builder a mix of ready
 * placeholders and pending tasks. It then awaits Build to get the ranked collection.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TelvaRia.Core.Enums;
using TelvaRia.Model.DataFilters.Expressions;

namespace TelvaRia.Core.Services.Tags.BuiltinReports;

public class HalfCourtSummaryReportTagFactory : ICustomReportTagFactory
{
    private readonly IHalfCourtPlaceholderFactory _tagsPlaceholderFactory;

    public HalfCourtSummaryReportTagFactory(IHalfCourtPlaceholderFactory tagsPlaceholderFactory)
    {
        _tagsPlaceholderFactory = tagsPlaceholderFactory;
    }

    /// <summary>
    /// The key differs from the display name here, unlike the Overall report, which reuses its name
    /// as its key.
    /// </summary>
    public string GetKey()
    {
        return "HalfCourtSummary";
    }

    public string GetName()
    {
        return "Half Court Summary";
    }

    public bool GetIsSortingEnabled()
    {
        return false;
    }

    public async Task<IReadOnlyCollection<RankedTagPlaceholder>> GetTags()
    {
        var builder = new RankedPlaceholdersBuilder();

        // Add accepts both plain placeholders, such as CreateJumpShots, and tasks, such as
        // CreateCatchAndShoot. The tasks are settled only when Build is awaited.
        var placeholders = await builder
                                 .Add(_tagsPlaceholderFactory.CreateJumpShots())
                                 .Add(_tagsPlaceholderFactory.CreateRunner())
                                 .Add(_tagsPlaceholderFactory.CreateAroundBasket())
                                 .Add(_tagsPlaceholderFactory.CreatePostUps())
                                 .Add(_tagsPlaceholderFactory.CreateCatchAndShoot())

                                 .Add(_tagsPlaceholderFactory.CreateGuardedCatchAndShoot(), PlaceholderRank.One)
                                 .Add(_tagsPlaceholderFactory.CreateUnguardedCatchAndShoot(), PlaceholderRank.One)

                                 .Add(_tagsPlaceholderFactory.CreateEarlyJumpShots())
                                 .Add(_tagsPlaceholderFactory.CreateJumpShotsOffDribble())
                                 .Add(_tagsPlaceholderFactory.CreateShortJumpShots())
                                 .Add(_tagsPlaceholderFactory.CreateMediumJumpShots())
                                 .Add(_tagsPlaceholderFactory.CreateLongJumpShots())
                                 .Build();

        return placeholders;
    }
}
