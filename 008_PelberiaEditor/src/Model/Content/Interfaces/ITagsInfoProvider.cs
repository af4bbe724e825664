/*
 * Builds display strings and filtered tag arrays from sets of event tags.
 */
using System.Collections.Generic;
using LanvaLix.Sport;
using LanvaLix.Tagging;

namespace Pelberia.Editor.Model.Content.Interfaces;

public interface ITagsInfoProvider
{
    string GetInfo(IEnumerable<EventTag> tags);
    string GetTeamsInfo(IEnumerable<EventTag> tags, GameRef game);

    string GetPlayersInfo(IEnumerable<EventTag> tags);
    string GetResultInfo(IEnumerable<EventTag> tags);
    /// <summary>
    /// With skipParent true, the play type and play call lookups leave out the parent level; both
    /// default to false.
    /// </summary>
    string GetPlayType(IEnumerable<EventTag> tags, bool skipParent = false);
    string GetPlayCall(IEnumerable<EventTag> tags, bool skipParent = false);

    EventTag[] GetEventTagsToDisplay(IEnumerable<EventTag> tags);
    /// <summary>
    /// Returns only the tags that belong to the given hierarchy level, for example Player or
    /// PlayType.
    /// </summary>
    EventTag[] GetEventTagsInHierarchy(IEnumerable<EventTag> tags, HierarchyType hierarchyType);
}
