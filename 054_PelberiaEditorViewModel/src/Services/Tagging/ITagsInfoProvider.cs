/*
 * Declares a provider that turns collections of event tags into display strings for teams,
 * players, results, play types and play calls, and selects tag arrays for display or by hierarchy
 * level.
 */
using LanvaLix.Tagging;
using LanvaLix.Sport;
using System.Collections.Generic;

namespace Pelberia.Editor.ViewModel.Services.Tagging
{
    public interface ITagsInfoProvider
    {
        string GetInfo(IEnumerable<EventTag> tags);
        /// <summary>
        /// The only member that also receives a GameRef alongside the tags.
        /// </summary>
        string GetTeamsInfo(IEnumerable<EventTag> tags, GameRef game);
        string GetPlayersInfo(IEnumerable<EventTag> tags);
        string GetResultInfo(IEnumerable<EventTag> tags);
        string GetPlayType(IEnumerable<EventTag> tags, bool skipParent = false);
        string GetPlayCall(IEnumerable<EventTag> tags, bool skipParent = false);

        EventTag[] GetEventTagsToDisplay(IEnumerable<EventTag> tags);
        EventTag[] GetEventTagsInHierarchy(IEnumerable<EventTag> tags, HierarchyType hierarchyType);
    }
}
