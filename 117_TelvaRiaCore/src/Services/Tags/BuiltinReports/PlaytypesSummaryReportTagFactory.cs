/*
 * Defines the built-in "PlayTypesSummary" report, with sorting enabled, whose tags are the eleven
 * overall play type placeholders in a fixed order. GetTags awaits the placeholder factory once per
 * play type, each call starting only after the previous one completes. It then converts every
 * placeholder to a ranked placeholder through the ToRankedPlaceholder extension.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using TelvaRia.Core.Enums;
using TelvaRia.Core.Extensions;
namespace TelvaRia.Core.Services.Tags.BuiltinReports;

public class PlayTypesSummaryReportTagFactory : ICustomReportTagFactory
{
    private readonly IPlayTypesOverallPlaceholderFactory _tagsPlaceholderFactory;

    public PlayTypesSummaryReportTagFactory(IPlayTypesOverallPlaceholderFactory tagsPlaceholderFactory)
    {
        _tagsPlaceholderFactory = tagsPlaceholderFactory;
    }

    public string GetKey() => "PlayTypesSummary";

    public string GetName() => "Play Types Summary";

    public bool GetIsSortingEnabled() => true;

    public async Task<IReadOnlyCollection<RankedTagPlaceholder>> GetTags()
    {
        var pAndRBallHandler = await _tagsPlaceholderFactory.CreatePandRBallHandler();
        var spotUp = await _tagsPlaceholderFactory.CreateSpotUp();
        var transition = await _tagsPlaceholderFactory.CreateTransition();
        var offensiveRebounds = await _tagsPlaceholderFactory.CreateOffensiveRebounds();
        var pAndRRollMan = await _tagsPlaceholderFactory.CreatePAndRRollMan();
        var offScreen = await _tagsPlaceholderFactory.CreateOffScreen();
        var handOff = await _tagsPlaceholderFactory.CreateHandOff();
        var cut = await _tagsPlaceholderFactory.CreateCut();
        var miscellaneous = await _tagsPlaceholderFactory.CreateMiscellaneous();
        var postUp = await _tagsPlaceholderFactory.CreatePostUp();
        var isolation = await _tagsPlaceholderFactory.CreateIsolation();

        // Select keeps this array order, P&R Ball Handler first and Isolation last, in the ranked
        // result; if any creation above fails, its exception surfaces from GetTags and no partial
        // list is returned.
        return new[]
        {
            pAndRBallHandler,
            spotUp,
            transition,
            offensiveRebounds,
            pAndRRollMan,
            offScreen,
            handOff,
            cut,
            miscellaneous,
            postUp,
            isolation
        }.Select(p => p.ToRankedPlaceholder()).ToArray();
    }
}
