/*
 * Defines the Overall report. Its tags come from the overall placeholder factory and are ranked
 * through a RankedPlaceholdersBuilder, whose awaited Build yields the collection. Sorting is off,
 * and the key is taken from the display name.
 */
using TelvaRia.Core.Enums;
using TelvaRia.Model.DataFilters.Expressions;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelvaRia.Core.Services.Tags.BuiltinReports;

public class OverallReportTagFactory : ICustomReportTagFactory
{
    private readonly IOverallReportTagsPlaceholderFactory _tagsPlaceholderFactory;

    public OverallReportTagFactory(IOverallReportTagsPlaceholderFactory tagsPlaceholderFactory)
    {
        _tagsPlaceholderFactory = tagsPlaceholderFactory;
    }

    public async Task<IReadOnlyCollection<RankedTagPlaceholder>> GetTags()
    {
        var builder = new RankedPlaceholdersBuilder();

        // Ranks are laid out as follows: overall offense has no rank argument; transition and
        // overall half court get One; man and zone defense get Two; end and side out of bounds,
        // after time out and press get Three. CreateOverallOffense is called without a name, so
        // this tag uses its default "Overall".
        var placeholders = await builder.Add(_tagsPlaceholderFactory.CreateOverallOffense())
                                        .Add(_tagsPlaceholderFactory.CreateTransition(), PlaceholderRank.One)
                                        .Add(_tagsPlaceholderFactory.CreateOverallHalfCourt(), PlaceholderRank.One)
                                        .Add(_tagsPlaceholderFactory.CreateOutOfBoundsEnd(), PlaceholderRank.Three)
                                        .Add(_tagsPlaceholderFactory.CreateOutOfBoundsSide(), PlaceholderRank.Three)
                                        .Add(_tagsPlaceholderFactory.CreateAfterTimeOut(), PlaceholderRank.Three)
                                        .Add(_tagsPlaceholderFactory.CreateAgainstMan(), PlaceholderRank.Two)
                                        .Add(_tagsPlaceholderFactory.CreateAgainstZone(), PlaceholderRank.Two)
                                        .Add(_tagsPlaceholderFactory.CreatePressOffense(), PlaceholderRank.Three)
                                        .Build();
        return placeholders;
    }

    public string GetName()
    {
        return "Overall";
    }

    /// <summary>
    /// The key is delegated to GetName, so renaming the report also changes its key.
    /// </summary>
    public string GetKey()
    {
        return GetName();
    }

    public bool GetIsSortingEnabled()
    {
        return false;
    }
}
