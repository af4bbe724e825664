/*
 * Hides the synergy-owned tag owner from the timeline before the classic hierarchy builds its
 * incident rows. A selection naming that owner is first removed from the tag-owner filter. If the
 * filters then report no tag-owner filtering, the selections are replaced by one exclusion of that
 * owner. The adjusted filters go to the base row builder.
 */
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Client.Controls.Tagging.Hierarchy;
using System.Linq;
using System;
using Pelberia.Controls.ViewModels;
using System.Collections.Generic;
using Pelberia.Client.Controls.Tagging.ViewModels;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline.Perspectives;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline.Perspectives
{
    /// <summary>
    /// All row building is inherited from the classic assistant; only the filters passed to it are
    /// changed.
    /// </summary>
    internal class HideSynergyTagsTimelineBridgeAssistant(ITagHierarchyRepository tagHierarchyRepository, CreateIncidentViewModelDelegate createIncident) : ClassicHierarchyTimelineBridgeAssistant(tagHierarchyRepository, createIncident)
    {


        public override IEnumerable<CustomerClipIncidentViewModel> AddHierarchyRows(IEnumerable<CustomerClipRowBaseViewModel> clips, AppliedTimelineFilters filters)
        {
            if (filters.IsFilteredByTagOwner && filters.TagOwnerIds.Contains("_SynergyOwnedTags_"))
            {
                // The record `with` expressions build new instances, so the caller's filters
                // object is left unchanged.
                filters = filters with
                {
                    TagOwnerFilterModel = filters.TagOwnerFilterModel with
                    {
                        Selections = filters.TagOwnerFilterModel.Selections
                            .Where(x1 => x1.Value?.ToString() != "_SynergyOwnedTags_")
                            .ToArray()
                    }
                };
            }

            // This test reads the filters possibly rewritten by the step above.
            if (!filters.IsFilteredByTagOwner)
            {
                var selectionModel = new SelectionModel("_SynergyOwnedTags_", FilterSelectionState.Excluded);

                // Any existing selections are dropped, so the exclusion becomes the only tag-owner
                // selection.
                filters = filters with
                {
                    TagOwnerFilterModel = filters.TagOwnerFilterModel with
                    {
                        Selections = [selectionModel]
                    }
                };
            }

            return base.AddHierarchyRows(clips, filters);
        }
    }
}
