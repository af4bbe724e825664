/*
 * Sets up the Players perspective, which filters nothing: every tag passes and no hierarchy is
 * listed for filtering, leaving row building to PlayersHierarchyTimelineBridgeAssistant. Init runs
 * the base setup at most once and then completes InitTCS.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline.Perspectives;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Timeline;

internal class TimelineEditPlayersPerspective : TimelineSourceEditHierarchyFilteredPerspective
{
    public TimelineEditPlayersPerspective(ITagHierarchyRepository tagHierarchyRepository)
        : base("Players", tagHierarchyRepository)
    {
    }

    protected override string[] GetFilteredHierarchies(IEnumerable<TagHierarchy> hierarchy)
    {
        return [];
    }

    internal override HierarchyTimelineBridgeAssistantBase GetHierarchyAssistant(
        CreateIncidentViewModelDelegate createIncidentViewModelDelegate)
    {
        return new PlayersHierarchyTimelineBridgeAssistant(_tagHierarchyRepository, createIncidentViewModelDelegate);
    }

    public override bool GetIsTagIncludedInFilters(EventTag tag, CustomerClipRowBaseViewModel parentClip)
    {
        // Unlike Classic, no hierarchy Ids are collected here, so there is nothing to exclude.
        return true;
    }

    public override async Task Init()
    {
        if (IsInitialized)
        {
            return;
        }

        await base.Init();
        // TrySetResult rather than SetResult, so a completion that is already set does not throw.
        InitTCS.TrySetResult(null);
    }
}
