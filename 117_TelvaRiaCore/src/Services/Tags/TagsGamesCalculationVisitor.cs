/*
 * Walks a tag tree and fills in per-tag statistics: points per possession from the tag's
 * possession events, and counts of distinct games per filter and per season. The filtering service
 * decides which events and tags belong to a tag, using the event list and filtering event ids
 * given at construction. Placeholder tags are skipped, along with everything beneath them.
 */
using Pelberia;
using System.Linq;
using TelvaRia.Core.ViewModels.Tags;
using TelvaRia.Core.ViewModels.Tags.CustomerTags;
using TelvaRia.Model;
using TelvaRia.Model.DataFilters.Possession;
using TelvaRia.Model.Games;
using System.Collections.Generic;

namespace TelvaRia.Core.Services.Tags;

public class TagsGamesCalculationVisitor : ITagsGamesCalculationVisitor
{
    private readonly ICustomerTagFilteringService _customerTagFilteringService;
    private readonly IReadOnlyCollection<PossessionEvent> _allEvents;
    /// <summary>
    /// Event ids passed to the filtering service when it chooses the tags counted per filter.
    /// </summary>
    private readonly HashSet<uint> _filteringEventsIds;

    public TagsGamesCalculationVisitor(ICustomerTagFilteringService customerTagFilteringService, 
        IReadOnlyCollection<PossessionEvent> allEvents, HashSet<uint> filteringEventsIds)
    {
        _customerTagFilteringService = customerTagFilteringService;
        _allEvents = allEvents;
        _filteringEventsIds = filteringEventsIds;
    }

    public void Visit(ICustomerTagViewModel tagViewModel)
    {
        if (tagViewModel.IsPlaceholder)
        {
            return;
        }

        UpdateStatistics(tagViewModel);

        UpdateGamesPerFilter(tagViewModel);
        UpdateGamesPerSeason(tagViewModel);

        tagViewModel.SubTags?
            .Where(subTag => !subTag.IsPlaceholder)
            .DoNow(tag => Visit(tag));
    }
    
    private void UpdateStatistics(ICustomerTagViewModel tagViewModel)
    {
        var relativeEvents = _customerTagFilteringService.GetEventsForTag(tagViewModel, _allEvents);

        // Points are the field-goal points from CalculateFgm plus FtMade for each event. For
        // example, 10 points over 8 possessions gives a Ppp of 1.25, while a null or zero
        // possession count gives 0.
        int pointsCount = relativeEvents.Sum(e => CalculateFgm(e) + e.FtMade);
        tagViewModel.Model.Ppp = tagViewModel.PossessionsCount is > 0
            ? (double)pointsCount / tagViewModel.PossessionsCount.Value
            : 0;
    }

    private void UpdateGamesPerFilter(ICustomerTagViewModel tagViewModel)
    {
        var tagsPerFilter = _customerTagFilteringService.GetTagsPerFilter(tagViewModel, _filteringEventsIds);
        tagViewModel.Model.GamesPerFilter = GetDistinctGamesCount(tagsPerFilter);
    }

    private void UpdateGamesPerSeason(ICustomerTagViewModel tagViewModel)
    {
        var tagsPerSeason = _customerTagFilteringService.GetTagsPerSeason(tagViewModel);
        tagViewModel.Model.GamesPerSeason = GetDistinctGamesCount(tagsPerSeason);
    }

    /// <summary>
    /// Repeated game ids count once, so three tags from two games give 2; an empty input gives 0.
    /// </summary>
    private int GetDistinctGamesCount(IEnumerable<CustomerTag> customerTags)
    {
        return customerTags
            .Select(t => t.GameId)
            .Distinct()
            .Count();
    }

    private int CalculateFgm(PossessionEvent possessionEvent)
    {
        // if current event is not descendant of block
        if (possessionEvent.EventNum > possessionEvent.Bdidx)
        {
            // Negative play codes are dropped before the cast to uint. Each remaining code in a
            // made-two set scores 2 and each code in a made-three set scores 3. For example, one
            // code from Make2Pts and one from Make3PtsFoul give 5.
            var shotSum = possessionEvent.Plays
                .Where(evt => evt >= 0)
                .Select(evt => (uint) evt)
                .Where(evt => DbConstants.Plays.Make2Pts.Contains(evt) || DbConstants.Plays.Make2PtsFoul.Contains(evt))
                .Sum(_ => 2);
            var threePointerShotSum = possessionEvent.Plays
                .Where(evt => evt >= 0)
                .Select(evt => (uint)evt)
                .Where(evt => DbConstants.Plays.Make3Pts.Contains(evt) || DbConstants.Plays.Make3PtsFoul.Contains(evt))
                .Sum(_ => 3);

            return shotSum + threePointerShotSum;
        }
        // Events that fail the EventNum check contribute no field-goal points.
        return 0;
    }
}
