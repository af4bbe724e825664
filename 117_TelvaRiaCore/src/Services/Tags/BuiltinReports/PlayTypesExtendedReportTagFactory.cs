/*
 * Supplies the fixed tag set of the "Play Types Extended" built-in report. GetTags awaits eight
 * placeholders from the extended placeholder factory, one after another, and converts each to a
 * ranked placeholder. The result keeps this order: three including-passes offense tags, three
 * defense-commit tags, then traps and the hard double. GetKey is the identifier without spaces,
 * while GetName is the display text.
 */
using TelvaRia.Core.Extensions;
using TelvaRia.Core.Services.Reporting;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TelvaRia.Core.Services.Tags.BuiltinReports;

public class PlayTypesExtendedReportTagFactory : ICustomReportTagFactory
{
    private readonly IPlayTypesExtendedTagsPlaceholderFactory _tagsPlaceholderFactory;

    public PlayTypesExtendedReportTagFactory(IPlayTypesExtendedTagsPlaceholderFactory tagsPlaceholderFactory)
    {
        _tagsPlaceholderFactory = tagsPlaceholderFactory;
    }
        
    public async Task<IReadOnlyCollection<RankedTagPlaceholder>> GetTags()
    {
        var isolation = await _tagsPlaceholderFactory.CreateIsolationIncludingPasses();
        var pickRoll = await _tagsPlaceholderFactory.CreatePickAndRollIncludingPasses();
        var postUps = await _tagsPlaceholderFactory.CreatePostUpsIncludingPasses();
        var isoDef = await _tagsPlaceholderFactory.CreateISODefenseCommits();
        var pAndRdef = await _tagsPlaceholderFactory.CreatePAndRBHDefenseCommits();
        var pUpDef = await _tagsPlaceholderFactory.CreatePostUpDefenseCommits();
        var pnRtraps = await _tagsPlaceholderFactory.CreatePAndRBHTraps();
        var pUpHD = await _tagsPlaceholderFactory.CreatePostUpHardDouble();

        // Select applies ToRankedPlaceholder per item, so the result has exactly these eight
        // entries in this array order.
        var res = new[]
        {
            isolation,
            pickRoll,
            postUps,
            isoDef,
            pAndRdef,
            pUpDef,
            pnRtraps,
            pUpHD
        }.Select(p => p.ToRankedPlaceholder()).ToArray();
            
        return res;
    }

    public string GetName()
    {
        return "Play Types Extended";
    }

    public string GetKey()
    {
        return "PlayTypesExtended";
    }

    /// <summary>
    /// Always false for this report, so callers that check it see sorting as disabled for these
    /// tags.
    /// </summary>
    public bool GetIsSortingEnabled()
    {
        return false;
    }
}
