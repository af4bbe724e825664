/*
 * Sets up a perspective whose base Init runs at most once and which lists no filtered hierarchies,
 * so whether a tag is shown rests only on its type; rows are built by
 * HideSynergyTagsTimelineBridgeAssistant.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.ViewModel.Resources;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline.Perspectives;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Timeline;

/// <summary>
/// "User Tags Only" perspective: hides sport-event tags and turns off the Pelberia tags owner.
/// </summary>
internal class TimelineEditHidePelberiaTagsPerspective : TimelineSourceEditHierarchyFilteredPerspective
{
    public TimelineEditHidePelberiaTagsPerspective(ITagHierarchyRepository tagHierarchyRepository)
        : base("User Tags Only", tagHierarchyRepository)
    {
    }

    public override async Task Init()
    {
        // Repeated calls return at once, and the first call completes InitTCS; TrySetResult keeps
        // a second completion from throwing.
        if (IsInitialized)
        {
            return;
        }

        await base.Init();
        InitTCS.TrySetResult(null);
    }

    public override bool IsPelberiaTagsOwnerEnabled => false;

    public override bool GetIsTagIncludedInFilters(EventTag tag, CustomerClipRowBaseViewModel parentClip)
    {
        // This is a type test only, so the parent clip and the tag's hierarchy play no part.
        return tag is not SportEventTag;
    }

    protected override string[] GetFilteredHierarchies(IEnumerable<TagHierarchy> hierarchy)
    {
        // The empty array means no hierarchy is filtered out by Id in this perspective.
        return [];
    }

    internal override HierarchyTimelineBridgeAssistantBase GetHierarchyAssistant(
        CreateIncidentViewModelDelegate createIncidentViewModelDelegate)
    {
        return new HideSynergyTagsTimelineBridgeAssistant(_tagHierarchyRepository, createIncidentViewModelDelegate);
    }
}
