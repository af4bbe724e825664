using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.ViewModel.Panels.Rows.Filters;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline.Perspectives;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Extensions;

/// <summary>
/// The timeline's clip and tag rules: whether a clip belongs to a team, player, possession and tag
/// row. A sport tag carries its team, player and possession itself, so all conditions must hold on
/// that one tag; a clip's other tags hold team, player, possession and stat as separate tags, so the
/// conditions are checked over all of them. A null team or player text leaves that side open.
/// </summary>
public static partial class SportEventTagsExtensions
{
    /// <summary>Offense and defense timelines show that possession; the regular timeline any.</summary>
    public static PossessionType? GetPossessionType(this TimelineTeamType teamType) => teamType switch
    {
        TimelineTeamType.Offense => PossessionType.Offense,
        TimelineTeamType.Defense => PossessionType.Defense,
        _ => null
    };

    public static bool GetHasTeam(this SportEventTag tag, ICollection<string> teamHierarchies)
        => !string.IsNullOrEmpty(tag.TeamTagText) || (teamHierarchies?.Contains(tag.TagHierarchyId) ?? false);

    public static bool GetHasPlayer(this SportEventTag tag, ICollection<string> playerHierarchies)
        => !string.IsNullOrEmpty(tag.PlayerTagText) || (playerHierarchies?.Contains(tag.TagHierarchyId) ?? false);

    public static bool GetNonSportTagsHasTeam(this CustomerClipRowBaseViewModel clip, ICollection<string> teamHierarchies)
        => clip.GetNonSportEventTags().Any(t => teamHierarchies.Contains(t.TagHierarchyId));

    public static bool GetNonSportTagsHasPlayer(this CustomerClipRowBaseViewModel clip, ICollection<string> playerHierarchies)
        => clip.GetNonSportEventTags().Any(t => playerHierarchies.Contains(t.TagHierarchyId));

    /// <summary>
    /// True when the tags other than sport tags name the player (a tag of a player hierarchy with
    /// that text) or the team (a tag of a team hierarchy with that text).
    /// </summary>
    public static bool GetNonSportTagsHasPlayerOrTeam(this IEnumerable<EventTag> tags, ICollection<string> playerHierarchies,
        string playerText, ICollection<string> teamHierarchies, string teamText)
        => tags.GetNonSportEventTags().Any(t =>
            (playerHierarchies.Contains(t.TagHierarchyId) && IsSameName(t.Text, playerText)) ||
            (teamHierarchies.Contains(t.TagHierarchyId) && IsSameName(t.Text, teamText)));

    /// <summary>
    /// True when a sport tag has no team, or the clip has other tags (besides sport tags) and none
    /// of them is a team tag.
    /// </summary>
    public static bool GetClipHasMissingTeam(this CustomerClipRowBaseViewModel clip, ICollection<string> teamHierarchies)
        => clip.GetSportEventTags().Any(t => !t.GetHasTeam(teamHierarchies)) ||
           (clip.GetNonSportEventTags().Any() && !clip.GetNonSportTagsHasTeam(teamHierarchies));

    /// <summary>
    /// True when a sport tag has no player, or the clip has tags other than sport and team tags and
    /// none of them is a player tag.
    /// </summary>
    public static bool GetClipHasMissingPlayer(this CustomerClipRowBaseViewModel clip, ICollection<string> playerHierarchies,
        ICollection<string> teamHierarchies)
        => clip.GetSportEventTags().Any(t => !t.GetHasPlayer(playerHierarchies)) ||
           (clip.GetNonSportEventTags().Any(t => !teamHierarchies.Contains(t.TagHierarchyId)) &&
            !clip.GetNonSportTagsHasPlayer(playerHierarchies));

    /// <summary>
    /// Whether the sport tag belongs on a row: its team and player (when given, compared without
    /// case), its node and text (when given), the possession (when given) and the selector. With
    /// excludePlayerTags a tag of a player hierarchy is no row's tag.
    /// </summary>
    public static bool FilterSportTag(this SportEventTag tag, string teamText, string playerText,
        ICollection<string> playerHierarchies, bool excludePlayerTags = false, string nodeId = null, string tagText = null,
        Func<EventTag, bool> tagSelector = null, PossessionType? possessionType = null)
    {
        var isPlayerHierarchyTag = playerHierarchies?.Contains(tag.TagHierarchyId) ?? false;
        if (teamText != null && !IsSameName(tag.TeamTagText, teamText))
            return false;
        if (playerText != null && !IsSameName(tag.PlayerTagText, playerText) && !(isPlayerHierarchyTag && IsSameName(tag.Text, playerText)))
            return false;
        if (excludePlayerTags && isPlayerHierarchyTag)
            return false;
        if (nodeId != null && tag.NodeId != nodeId)
            return false;
        if (tagText != null && tag.Text != tagText)
            return false;
        if (possessionType != null && tag.PossessionType != possessionType)
            return false;
        return tagSelector?.Invoke(tag) ?? true;
    }

    /// <summary>
    /// Whether the clip's tags other than sport tags put it on a row: a team tag with the team's
    /// text, a player tag with the player's text, the possession tag (offDefTagDefId, the node of
    /// the offense or defense definition), and one tag with the node and text that passes the
    /// selector (each when given). With excludePlayerTags the player tags are not that tag.
    /// </summary>
    public static bool GetIsClipIncludedByNonSportTags(this CustomerClipRowBaseViewModel clip, string teamText,
        ICollection<string> teamHierarchies, string playerText, ICollection<string> playerHierarchies,
        string offDefTagDefId = null, string nodeId = null, Func<EventTag, bool> tagSelector = null,
        string tagText = null, bool excludePlayerTags = false)
    {
        var tags = clip.GetNonSportEventTags().ToArray();
        if (tags.Length == 0)
            return false;
        if (teamText != null && !tags.Any(t => teamHierarchies.Contains(t.TagHierarchyId) && IsSameName(t.Text, teamText)))
            return false;
        if (playerText != null && !tags.Any(t => playerHierarchies.Contains(t.TagHierarchyId) && IsSameName(t.Text, playerText)))
            return false;
        if (offDefTagDefId != null && !tags.Any(t => t.NodeId == offDefTagDefId))
            return false;
        if (nodeId == null && tagText == null && tagSelector == null && !excludePlayerTags)
            return true;
        return tags.Any(t => (nodeId == null || t.NodeId == nodeId) &&
                             (tagText == null || t.Text == tagText) &&
                             !(excludePlayerTags && playerHierarchies.Contains(t.TagHierarchyId)) &&
                             (tagSelector?.Invoke(t) ?? true));
    }

    /// <summary>
    /// The clip belongs on the row of the tag (node and text) under the team or player: by one of
    /// its sport tags or by its other tags.
    /// </summary>
    public static bool GetIsClipIncluded(this CustomerClipRowBaseViewModel clip, string teamText,
        ICollection<string> teamHierarchies, string playerText, ICollection<string> playerHierarchies,
        string nodeId, string tagText)
        => clip.GetSportEventTags().Any(t => t.FilterSportTag(teamText, playerText, playerHierarchies, false, nodeId, tagText)) ||
           clip.GetIsClipIncludedByNonSportTags(teamText, teamHierarchies, playerText, playerHierarchies, null, nodeId, null, tagText);

    /// <summary>
    /// The clip belongs to the team or player with a tag that passes the selector (player tags
    /// left out with excludePlayerTags), in the possession of offDefTagDefId when given.
    /// </summary>
    public static bool GetIsClipIncluded(this CustomerClipRowBaseViewModel clip, string teamText,
        ICollection<string> teamHierarchies, string playerText, ICollection<string> playerHierarchies,
        bool excludePlayerTags, Func<EventTag, bool> tagSelector = null, string offDefTagDefId = null)
        => clip.GetIsClipIncludedWithPossession(teamText, teamHierarchies, playerText, playerHierarchies, offDefTagDefId,
            null, excludePlayerTags, tagSelector);

    /// <summary>
    /// As GetIsClipIncluded, with the possession: a sport tag must have that possession type, the
    /// other tags must hold the possession tag offDefTagDefId (each when given).
    /// </summary>
    public static bool GetIsClipIncludedWithPossession(this CustomerClipRowBaseViewModel clip, string teamText,
        ICollection<string> teamHierarchies, string playerText, ICollection<string> playerHierarchies,
        string offDefTagDefId, PossessionType? possessionType, bool excludePlayerTags, Func<EventTag, bool> tagSelector = null)
        => clip.GetSportEventTags().Any(t => t.FilterSportTag(teamText, playerText, playerHierarchies, excludePlayerTags, null, null, tagSelector, possessionType)) ||
           clip.GetIsClipIncludedByNonSportTags(teamText, teamHierarchies, playerText, playerHierarchies, offDefTagDefId, null,
               tagSelector, null, excludePlayerTags);

    /// <summary>
    /// Whether the timeline filters keep the tag. Tag filter: the tag's text, or a sport tag's team
    /// or player, is one of the selected tags. Owner filter: the tag's owner (the user of a user
    /// tag, else the Pelberia owner) is selected, or the tag is of an allowed non-editable
    /// definition.
    /// </summary>
    public static bool GetIsTagIncludedByFilters(this EventTag tag, AppliedTimelineFilters filters,
        TagDefinition[] allowedNonEditableTagDefinitions)
    {
        if (filters is null || !filters.IsFiltered)
            return true;

        if (filters.Tags.Count > 0)
        {
            var sportTag = tag as SportEventTag;
            if (!filters.Tags.Contains(tag.Text) &&
                !(sportTag != null && (filters.Tags.Contains(sportTag.TeamTagText) || filters.Tags.Contains(sportTag.PlayerTagText))))
                return false;
        }

        if (filters.IsFilteredByTagOwner)
        {
            var owner = tag.IsUserTag && tag.User?.Id is not null ? tag.User.Id : TagOwnerFilterViewModel.SynergyOwnedTagsValue;
            if (!filters.TagOwnerIds.Contains(owner) &&
                !(allowedNonEditableTagDefinitions?.Any(d => d.Id == tag.NodeId) ?? false))
                return false;
        }

        return true;
    }

    private static bool IsSameName(string first, string second)
        => first != null && string.Equals(first, second, StringComparison.OrdinalIgnoreCase);
}
