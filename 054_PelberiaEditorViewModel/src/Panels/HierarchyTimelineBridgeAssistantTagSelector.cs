/*
 * Decides whether an event tag is shown by first checking it against the applied timeline filters
 * and the allowed non-editable tag definitions. When a perspective supplies a tag selector, that
 * selector is then consulted, but only for tags that already passed the filters.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Timeline;
using Pelberia.Editor.ViewModel.ViewModel.Dialogs;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Panels;

public class HierarchyTimelineBridgeAssistantTagSelector
{
    public TimelineSourceEditPerspectiveBase Perspective { get; }

    public AppliedTimelineFilters Filters { get; }

    public TagDefinition[] AllowedNonEditableTagDefinitions { get; }

    public HierarchyTimelineBridgeAssistantTagSelector(TimelineSourceEditPerspectiveBase perspective, AppliedTimelineFilters filters, TagDefinition[] allowedTagDefinitions)
    {
        Perspective = perspective;
        Filters = filters;
        AllowedNonEditableTagDefinitions = allowedTagDefinitions;
    }

    /// <summary>
    /// This constructor leaves Perspective and AllowedNonEditableTagDefinitions null, so
    /// GetIsTagIncluded skips the selector step and passes null definitions to the filter check.
    /// </summary>
    public HierarchyTimelineBridgeAssistantTagSelector(AppliedTimelineFilters filters)
    {
        Filters = filters;
    }

    public bool GetIsTagIncluded(EventTag tag)
    {
        var isIncluded = tag.GetIsTagIncludedByFilters(Filters, AllowedNonEditableTagDefinitions);

        if (Perspective?.TagsSelector is not null && isIncluded)
        {
            isIncluded = Perspective.TagsSelector(tag);
        }

        return isIncluded;
    }
}
