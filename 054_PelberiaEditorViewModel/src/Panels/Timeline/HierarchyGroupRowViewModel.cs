/*
 * Group rows that collect tags whose hierarchy id is in a given set, scoped by team name and,
 * optionally, player name. All matching happens in the base class. The derived classes only fix
 * the title, the level (0 with no team, 1 for a team, 2 for a player) and whether the player must
 * match. Player rows keep ShouldMatchPlayer true, while every team-level and no-team row sets it
 * to false, so any player, or none, under that team matches. Team and player names are compared
 * with string ==, so a null TeamName matches only tags whose team text is also null.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Client.Controls.Timeline.Primitives;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline.Perspectives;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Panels.Timeline;
public class HierarchyGroupRowViewModel : RowViewModel<string>, IAggregationRow, ICategoryRow, ITimelineRowWithParent
{
    /// <summary>
    /// The caller's set is stored as is. A tag matches only if its TagHierarchyId is in this set,
    /// and that check runs after the team and player checks.
    /// </summary>
    private readonly HashSet<string> _hierarchies;

    public HierarchyGroupRowViewModel(
        string groupName,
        string? teamName,
        string? playerName,
        HashSet<string> hierarchies,
        ushort level,
        TimelineTeamType teamType)
        : base(groupName)
    {
        Title = groupName;
        TeamName = teamName;
        PlayerName = playerName;
        _hierarchies = hierarchies;
        Level = level;
        TeamType = teamType;
    }

    public string? PlayerName { get; }
    public string? TeamName { get; }
    /// <summary>
    /// A new tag is built on each read, with its text joining title, team and player, e.g. "Play
    /// Types", "Home" and a null player give "Play TypesHome".
    /// </summary>
    public EventTag Referral => new() { Text = Title + TeamName + PlayerName };
    protected override string IdentityUniquePrefix => "HG";
    public override string Identity => $"{base.Identity};{TeamName};{PlayerName}";
    public RowViewModel? Parent { get; set; }
    public TimelineTeamType TeamType { get; }
    /// <summary>
    /// Derived team and no-team rows set this to false in their constructors, which skips the
    /// player comparison entirely.
    /// </summary>
    protected bool ShouldMatchPlayer { get; set; } = true;

    public bool IsMatch(EventTag tag)
    {
        var sportEventTag = tag as SportEventTag;

        // if both team and player must match tag info
        if (sportEventTag != null &&
            sportEventTag.TeamTagText == TeamName &&
            (!ShouldMatchPlayer || sportEventTag.PlayerTagText == PlayerName))
        {
            if (_hierarchies.Contains(tag.TagHierarchyId))
            {
                return true;
            }
        }

        return false;
    }

    public bool IsMatch(EventTag tag, EventTag teamTag, EventTag playerTag, TimelineTeamType teamType)
    {
        // Checked first, so the same group under a different team type never matches.
        if (teamType != TeamType)
        {
            return false;
        }

        var sportEventTag = tag as SportEventTag;

        // if tag is a sport event tag
        if (sportEventTag != null &&
            sportEventTag.TeamTagText == TeamName &&
            (!ShouldMatchPlayer || sportEventTag.PlayerTagText == PlayerName))
        {
            if (_hierarchies.Contains(tag.TagHierarchyId))
            {
                return true;
            }
        }

        // if both team and player must match tag info
        if (tag is not SportEventTag &&
            teamTag?.Text == TeamName &&
            (!ShouldMatchPlayer || playerTag?.Text == PlayerName))
        {
            if (_hierarchies.Contains(tag.TagHierarchyId))
            {
                return true;
            }
        }

        return false;
    }
}

/// <summary>
/// Player-level defense row: a level 2 group whose set holds the single defense hierarchy id.
/// </summary>
class PlayerDefenseRowViewModel(string teamName,
    string playerName,
    string defenseCategoryHierarchyId,
    TimelineTeamType teamType)
    : HierarchyGroupRowViewModel("Defense Category", teamName, playerName, [defenseCategoryHierarchyId], 2, teamType)
{ }

class PlayerOffenseCategoryRowViewModel(
    string? teamName,
    string? playerName,
    HashSet<string> offenseCategoryHierarchies,
    TimelineTeamType teamType)
    : HierarchyGroupRowViewModel("Offense Category", teamName, playerName, offenseCategoryHierarchies, 2, teamType)
{ }

class PlayerPlayTypesRowViewModel(string teamName,
    string playerName,
    HashSet<string> playTypesHierarchies,
    TimelineTeamType teamType)
    : HierarchyGroupRowViewModel("Play Types", teamName, playerName, playTypesHierarchies, 2, teamType)
{ }

/// <summary>
/// Level 0 row with no team or player. Because TeamName is null, it only matches tags whose team
/// text is null.
/// </summary>
class TeamPlayTypesNoTeamRowViewModel : HierarchyGroupRowViewModel
{
    public TeamPlayTypesNoTeamRowViewModel(HashSet<string> playTypesHierarchies, TimelineTeamType teamType)
        : base("Play Types", null, null, playTypesHierarchies, 0, teamType)
    {
        ShouldMatchPlayer = false;
    }
}

class TeamOffenseCategoryNoTeamRowViewModel : HierarchyGroupRowViewModel
{
    public TeamOffenseCategoryNoTeamRowViewModel(HashSet<string>? offenseCategorysHierarchies, TimelineTeamType teamType)
        : base("Offense Category", null, null, offenseCategorysHierarchies, 0, teamType)
    {
        ShouldMatchPlayer = false;
    }
}

/// <summary>
/// Level 1 row for one team's play types, matching any player on that team.
/// </summary>
class TeamPlayTypesRowViewModel : HierarchyGroupRowViewModel
{
    public TeamPlayTypesRowViewModel(string teamName,
        HashSet<string> playTypesHierarchies, TimelineTeamType teamType)
        : base("Play Types", teamName, null, playTypesHierarchies, 1, teamType)
    {
        ShouldMatchPlayer = false;
    }
}

class TeamDefenseNoTeamRowViewModel : HierarchyGroupRowViewModel
{
    public TeamDefenseNoTeamRowViewModel(string defenseHierarchyId, TimelineTeamType teamType)
        : base("Defense Category", null, null, [defenseHierarchyId], 0, teamType)
    {
        ShouldMatchPlayer = false;
    }
}

class TeamDefenseRowViewModel : HierarchyGroupRowViewModel
{
    public TeamDefenseRowViewModel(string teamName,
        string defenseHierarchyId, TimelineTeamType teamType)
        : base("Defense Category", teamName, null, [defenseHierarchyId], 1, teamType)
    {
        ShouldMatchPlayer = false;
    }
}

class TeamOffenseCategoryRowViewModel : HierarchyGroupRowViewModel
{
    public TeamOffenseCategoryRowViewModel(string teamName,
        HashSet<string> offenseCategoryHierarchies, TimelineTeamType teamType)
        : base("Offense Category", teamName, null, offenseCategoryHierarchies, 1, teamType)
    {
        ShouldMatchPlayer = false;
    }
}
