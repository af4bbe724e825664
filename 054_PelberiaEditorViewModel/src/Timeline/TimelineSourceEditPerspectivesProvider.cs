/*
 * Chooses which timeline perspectives an edit offers, based on its edit type, tags and game data.
 * Each supported type starts with Classic and Players. Interactive adds one team perspective per
 * team the tags name, then User Tags Only. Automatica adds team perspectives only for a live game,
 * fetching the game so that its away and home teams come first. Tag-derived team perspectives are
 * ordered by GetTeamOrderIndex, and an edit type not handled in the switch throws
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Data.Queries;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.ViewModel.Extensions;
using LanvaLix.Editor;
using LanvaLix.Sport;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Timeline;

public partial class TimelineSourceEditPerspectivesProvider : ITimelineSourceEditPerspectivesProvider
{
    private readonly ITagHierarchyRepository _tagHierarchyRepository;
    private readonly IDataProvider _dataProvider;

    public TimelineSourceEditPerspectivesProvider(ITagHierarchyRepository tagHierarchyRepository,
        IDataProvider dataProvider)
    {
        _tagHierarchyRepository = tagHierarchyRepository;
        _dataProvider = dataProvider;
    }

    public async Task<IEnumerable<TimelineSourceEditPerspectiveBase>> GetPerspective(EditType editType,
        IEnumerable<EventTag> tags, GameRef gameData, Pelberia.Data.CustomerEditState edit)
    {
        switch (editType)
        {
            case EditType.Automatica:
                List<TimelineSourceEditPerspectiveBase> result =
                    [new TimelineEditClassicPerspective(_tagHierarchyRepository), new TimelineEditPlayersPerspective(_tagHierarchyRepository)];

                // A null edit or a game that is not live leaves Automatica with just Classic and
                // Players.
                if (edit is not null && edit.Data.GetIsLiveGame())
                {
                    // The fetch cannot be cancelled, and a missing game, team or team name just
                    // skips that entry, since each access goes through null-conditionals.
                    var game = await _dataProvider.Common.GetGame(edit.GetGameId(), CancellationToken.None);
                    if (!string.IsNullOrEmpty(game?.AwayTeam?.FullName))
                    {
                        result.Add(new TimelineTeamPerspective(_tagHierarchyRepository, game.AwayTeam.FullName));
                    }
                    
                    if (!string.IsNullOrEmpty(game?.HomeTeam?.FullName))
                    {
                        result.Add(new TimelineTeamPerspective(_tagHierarchyRepository, game.HomeTeam.FullName));
                    }
                    
                    // Tag-derived perspectives whose Title equals that of one already in the list
                    // are skipped, so a team added from the fetched game is not listed twice.
                    foreach (var perspective in GetTeamPerspectives(tags, gameData)
                                 .Where(perspective => result.All(x => x.Title != perspective.Title)))
                    {
                        result.Add(perspective);
                    }
                }

                return result;
            case EditType.Interactive:
                var result1 = new List<TimelineSourceEditPerspectiveBase>
                    {new TimelineEditClassicPerspective(_tagHierarchyRepository), new TimelineEditPlayersPerspective(_tagHierarchyRepository)};
                // No title check is made here; GetTeamPerspectives already returns distinct names,
                // and no game fetch adds entries in this case.
                result1.AddRange(GetTeamPerspectives(tags, gameData));
                result1.Add(new TimelineEditHidePelberiaTagsPerspective(_tagHierarchyRepository));
                return result1;
            case EditType.Quick:
                return [new TimelineEditClassicPerspective(_tagHierarchyRepository), new TimelineEditPlayersPerspective(_tagHierarchyRepository)];
            default:
                throw new NotSupportedException<EditType>(editType);
        }
    }

    /// <summary>
    /// One team perspective per team the tags name (a tag of a team hierarchy, or the team of a
    /// sport tag), away team first, then home, then the others by name.
    /// </summary>
    private IEnumerable<TimelineSourceEditPerspectiveBase> GetTeamPerspectives(IEnumerable<EventTag> tags, GameRef gameData)
    {
        var tagList = tags?.ToArray() ?? [];
        var teamHierarchyIds = _tagHierarchyRepository.Get().GetTeamHierarchies().Select(h => h.Id).ToHashSet();
        // Names come from two places: tags in team hierarchies give their Text, and sport tags
        // give their TeamTagText. Empty names are dropped, and Distinct compares the rest
        // case-sensitively.
        return tagList.Where(t => teamHierarchyIds.Contains(t.TagHierarchyId)).Select(t => t.Text)
            .Concat(tagList.OfType<SportEventTag>().Select(t => t.TeamTagText))
            .Where(name => !string.IsNullOrEmpty(name))
            .Distinct()
            .OrderBy(name => GetTeamOrderIndex(name, gameData), StringComparer.Ordinal)
            .Select(name => (TimelineSourceEditPerspectiveBase)new TimelineTeamPerspective(_tagHierarchyRepository, name))
            .ToList();
    }

    /// <summary>
    /// Returns a sort key, not a number: under ordinal order the prefix puts the away team first,
    /// the home team second and all others last. Example: away Lions, home Bears and other Ants
    /// give aLions, sBears and zAnts, which sort as Lions, Bears, Ants. If both sides share a name,
    /// the away prefix wins.
    /// </summary>
    private string GetTeamOrderIndex(string teamText, GameRef gameData)
    {
        if (gameData?.AwayTeam?.FullName == teamText ||
            gameData?.HomeTeam?.FullName == teamText)
        {
            if (gameData?.AwayTeam?.FullName == teamText)
            {
                return "a" + teamText;
            }
            else
            {
                return "s" + teamText;
            }
        }
        else
        {
            return "z" + teamText;
        }
    }
}
