/*
 * Turns event tags into display strings and filtered tag arrays by matching each tag's hierarchy
 * id against sets of hierarchy ids for teams, players, possessions, play types, play calls and
 * outcomes. Init runs in the constructor and again on every userContext.Loaded event.
 * TryFilterDistinctAsString and GetInfo wait up to one second on _initEvent before reading those
 * sets, and fall back when it is not set. GetResultInfo, GetEventTagsToDisplay and
 * GetEventTagsInHierarchy read the shared fields without that wait.
 */
using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Enums;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.ViewModel.Extensions;
using LanvaLix.Sport;
using LanvaLix.Tagging;
using System.Threading;

namespace Pelberia.Editor.ViewModel.Services.Tagging;

public partial class TagsInfoProvider : ITagsInfoProvider
{
    /// <summary>
    /// Maps a tag's node id to other node ids. If any of those ids is also among the shown tags,
    /// ShouldSkip hides that tag.
    /// </summary>
    private Dictionary<string, string[]> _tagCategories;
    private string[] _teamPlayerHierarchyIds;
    private HashSet<string> _teamHierarchyIds = new HashSet<string>();
    private HashSet<string> _playerHierarchyIds = new HashSet<string>();
    private HashSet<string> _possessionsHierarchyIds = new HashSet<string>();
    private HashSet<string> _playTypesHierarchyIds = new HashSet<string>();
    private HashSet<string> _playCallsHierarchyIds = new HashSet<string>();
    private HashSet<string> _outcomesHierarchyIds = new HashSet<string>();
    private IEnumerable<TagHierarchy> _hierarchies;
    private readonly Pelberia.Data.IUserContext _userContext;
    private readonly ITagHierarchyRepository _tagHierarchyRepository;
    private TagDefinition[] _playTypeFlattenHierarchy;
    /// <summary>
    /// Compared with the user's default sport name using the default case-sensitive comparer, so a
    /// null name matches nothing.
    /// </summary>
    private readonly HashSet<string> _sportsThatHidePlayerAndTeamTags = new HashSet<string> { "Basketball", "Hockey" };
    /// <summary>
    /// Gate that the string getters wait on before they read the hierarchy id fields.
    /// </summary>
    private readonly System.Threading.ManualResetEventSlim _initEvent = new();

    public TagsInfoProvider(Pelberia.Data.IUserContext userContext, ITagHierarchyRepository tagHierarchyRepository)
    {
        _userContext = userContext;
        _tagHierarchyRepository = tagHierarchyRepository;
        // Subscribing before the first Init call means that a later reload of the user context
        // runs Init again on this same instance.
        userContext.Loaded += Init;
        Init();
    }

    public string GetTeamsInfo(IEnumerable<EventTag> tags, GameRef game)
    {
        return TryFilterDistinctAsString(tags, tagsArray => tagsArray.GetTeams(game, _teamHierarchyIds, TeamsTagOptions.None));
    }

    public string GetPlayersInfo(IEnumerable<EventTag> tags)
    {
        return TryFilterDistinctAsString(tags, tagsArray => tagsArray.InHierarchy(_playerHierarchyIds).Select(t => t.Text));
    }

    public string GetResultInfo(IEnumerable<EventTag> tags)
    {
        // Unmapped node ids give null and are dropped, and the two free-throw ids collapse into
        // one "Free Throw" through Distinct.
        var questionable = tags.InHierarchy(_outcomesHierarchyIds).Select(ConvertOutcomeToResult).Where(pt => pt != null).Distinct().ToArray();
        // Example: "Make 2 Pts" and "Foul" are two distinct results, so "Foul" is removed and
        // "Make 2 Pts" is returned. A lone "Foul" is kept.
        if (questionable.Length > 1)
        {
            questionable = questionable.Except(new[] { "Foul" }).ToArray();
        }
        return questionable.ToJoinedString();

    }
    private static string? ConvertOutcomeToResult(EventTag eventTag)
    {
        return eventTag.NodeId switch
        {
            "5e456a24cdfb44a81c4b2c3f" => "Make 2 Pts",
            "5e456a24cdfb44a81c4b2c3e" => "Miss 2 Pts",
            "5e456a24cdfb44a81c4b2c42" => "Make 3 Pts",
            "5e456a24cdfb44a81c4b2c41" => "Miss 3 Pts",
            "5e456a24cdfb44a81c4b2c44" => "Free Throw",
            "5e456a24cdfb44a81c4b2c45" => "Free Throw",
            "5e456a24cdfb44a81c4b2c46" => "Turnover",
            "5e456a24cdfb44a81c4b2c50" => "Foul",
            _ => null
        };
    }

    public string GetPlayType(IEnumerable<EventTag> tags, bool skipParent = false)
    {
        return TryFilterDistinctAsString(tags, tagsArray =>
        {
            if (!skipParent)
            {
                return tagsArray.InHierarchy(_playTypesHierarchyIds).Select(x => x.Text);
            }
            // With skipParent, names come from GetPlayTypesSkipParents over the flattened
            // play-type hierarchy rather than from the texts of matching tags.
            var playTypesSkipParents = tags.GetPlayTypesSkipParents(_playTypeFlattenHierarchy);
            return playTypesSkipParents;
        });
    }

    public string GetPlayCall(IEnumerable<EventTag> tags, bool skipParent = false)
    {
        return TryFilterDistinctAsString(tags, tagsArray =>
        {
            var playCalls = tagsArray.InHierarchy(_playCallsHierarchyIds).ToArray();
            var userPlayCalls = playCalls.Where(t => t.IsUserTag).ToArray();
            // User play calls replace the full list only when skipParent is true and at least one
            // user tag matched. Otherwise every matched play call is shown.
            var playCallToDisplay = userPlayCalls.Any() & skipParent ? userPlayCalls : playCalls;
            return playCallToDisplay.Select(t => t.Text);
        });
    }

    private string TryFilterDistinctAsString(IEnumerable<EventTag> tags, Func<EventTag[], IEnumerable<string>> filter)
    {
        // If the event is not set within one second, an empty string is returned.
        if (_initEvent.Wait(TimeSpan.FromSeconds(1)))
        {
            var tagsArray = tags.ToArray();
            return filter(tagsArray).Distinct().ToJoinedString();
        }
        return "";
    }

    public string GetInfo(IEnumerable<EventTag> tags)
    {
        if (_initEvent.Wait(TimeSpan.FromSeconds(1)))
        {
            var tagsArray = tags.ToArray();
            return GetEventTagsToDisplay(tagsArray).Select(t => t.Text).ToJoinedString();
        }

        // Before the event is set, every tag's text is returned unfiltered and in input order.
        return tags.Select(t => t.Text).ToJoinedString();
    }

    public EventTag[] GetEventTagsToDisplay(IEnumerable<EventTag> tags)
    {
        // Distinct non-null node ids of all incoming tags. They are gathered once so that
        // ShouldSkip can test category overlap for each tag.
        var allTagNodeIds = tags.Select(t => t.NodeId).Where(x => x != null).Distinct().ToArray();
        return tags
            .Where(i => !ShouldSkip(i, allTagNodeIds))
            .Select(t => _hierarchies.GetTagDescriptor(t)!)
            .OrderByHierarchy(_hierarchies).ToArray();
    }

    private bool ShouldSkip(EventTag tag, IEnumerable<string> allTagNodeIds)
    {
        // Team and player tags are hidden when the user's default sport is in
        // _sportsThatHidePlayerAndTeamTags.
        bool isForHiddenTeamPlayerForSport = _sportsThatHidePlayerAndTeamTags.Contains(_userContext.Current?.DefaultSport?.Name) &&
                                             _teamPlayerHierarchyIds.Contains(tag.TagHierarchyId);
        bool isForPossessionOnSportHistoryCode = tag is SportEventTag && _possessionsHierarchyIds.Contains(tag.TagHierarchyId);

        if (isForHiddenTeamPlayerForSport || isForPossessionOnSportHistoryCode)
        {
            return true;
        }

        // Example: if node A maps to [B, C] and the tags include A and C, the A tag is skipped,
        // while C stays unless it has its own entry.
        if (tag.NodeId != null && _tagCategories.TryGetValue(tag.NodeId, out var categories))
            return categories.Any(t => allTagNodeIds.Contains(t));


        return false;
    }

    public EventTag[] GetEventTagsInHierarchy(IEnumerable<EventTag> tags, HierarchyType hierarchyType)
    {
        var hierarchyIds = GetHierarchyIds(hierarchyType);
        return tags.InHierarchy(hierarchyIds).ToArray();
    }

    private string[] GetHierarchyIds(HierarchyType hierarchyType)
    {
        // Each case returns a new array copied from the set. An unhandled enum value throws
        // ArgumentOutOfRangeException.
        return hierarchyType switch
        {
            HierarchyType.Team => _teamHierarchyIds.ToArray(),
            HierarchyType.Player => _playerHierarchyIds.ToArray(),
            HierarchyType.Possession => _possessionsHierarchyIds.ToArray(),
            HierarchyType.PlayType => _playTypesHierarchyIds.ToArray(),
            HierarchyType.PlayCall => _playCallsHierarchyIds.ToArray(),
            HierarchyType.Points => _pointsHierarchyIds.ToArray(),
            HierarchyType.Periods => _periodsHierarchyIds.ToArray(),
            _ => throw new ArgumentOutOfRangeException($"Unhandled value {hierarchyType}")
        };
    }
}
