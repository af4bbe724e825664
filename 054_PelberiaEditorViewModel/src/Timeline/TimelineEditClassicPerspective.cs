/*
 * Provides the Classic timeline perspective, which hides tags from player hierarchies and from the
 * Pelberia-owned hierarchies tied to them. Init walks the root player hierarchies plus the
 * filtered player role. For each one it adds its own Id and the Ids of referenced hierarchies that
 * pass the single-Pelberia-role test, then stores the result. GetIsTagIncludedInFilters keeps a
 * tag only if its hierarchy Id is absent from that set, so Init has to finish before any
 * filtering.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.ViewModel.Resources;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline.Perspectives;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Timeline;

internal class TimelineEditClassicPerspective : TimelineSourceEditHierarchyFilteredPerspective
{
    /// <summary>
    /// Null until Init assigns it, so filtering before Init has run throws on the Contains call.
    /// </summary>
    private HashSet<string> _playerHierarchyIds;

    public TimelineEditClassicPerspective(ITagHierarchyRepository tagHierarchyRepository)
        : base("Classic", tagHierarchyRepository)
    {
    }

    public override async Task Init()
    {
        await base.Init();
        var players = await (from h in _rootTags.Values
            where h.IsPlayerRole()
            select h).ToArray();
        var filteredHierarchies = await GetFilteredHierarchies(_filteredRoleNames);
        // The set starts with the Pelberia-owned hierarchies among the filtered roles, and player
        // IDs are added to it below.
        HashSet<string> filteredHierarchiesIds = new HashSet<string>((from h in filteredHierarchies
            where h.IsPelberia()
            select h.Id).ToArray());
        // The filtered player role may be null, so it is appended and then dropped along with any
        // other nulls rather than checked on its own.
        foreach (var tag in players.Append(_filteredPlayerRole).Where(p => p != null))
        {
            filteredHierarchiesIds.Add(tag.Id);
            await GetReferencedHierarchiesRecursive(tag).ForEachAsync(async referenced =>
            {
                var rareferenceHierarchies = (await GetRoleHierarchies(referenced.Role)).ToArray();
                // A referenced hierarchy is hidden only when its role resolves to exactly one
                // hierarchy and that one is Pelberia-owned; roles shared by several hierarchies
                // stay visible.
                if (rareferenceHierarchies.Length == 1 && rareferenceHierarchies.Single().IsPelberia())
                {
                    filteredHierarchiesIds.Add(referenced.Id);
                }
            });
        }

        _playerHierarchyIds = filteredHierarchiesIds;
    }

    public override bool GetIsTagIncludedInFilters(EventTag tag, CustomerClipRowBaseViewModel parentClip)
    {
        // Example: a tag whose TagHierarchyId is a player hierarchy's Id is in the set and returns
        // false, while a tag from an unrelated user hierarchy returns true.
        return !_playerHierarchyIds.Contains(tag.TagHierarchyId);
    }

    internal override HierarchyTimelineBridgeAssistantBase GetHierarchyAssistant(
        CreateIncidentViewModelDelegate createIncidentViewModelDelegate)
    {
        return new ClassicHierarchyTimelineBridgeAssistant(_tagHierarchyRepository, createIncidentViewModelDelegate);
    }
}
