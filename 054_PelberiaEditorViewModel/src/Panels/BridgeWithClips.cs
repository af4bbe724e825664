/*
 * Gives a bridge's clip rows as a sequence, sorted by their Order value or by timeline position or
 * left unsorted, and maps each row to its clip model. GetDataItems is GetItems followed by
 * GetModel on each row. Clips, Timeline and GetItem come from the base bridge.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Controls;
using Pelberia.Data;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Timeline;
using LanvaLix.Tagging;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline.Perspectives;

namespace Pelberia.Editor.ViewModel.Panels
{
    public abstract class BridgeWithClips<TTimeline> : BridgeBase<TTimeline,
        CustomerClipRowBaseViewModel> where TTimeline : BaseTimelineViewModel
    {
        protected BridgeWithClips(ITagHierarchyRepository tagHierarchyRepository,
            ITagsInfoProvider tagsInfoProvider) : base(
            tagHierarchyRepository, tagsInfoProvider)
        {
        }

        public override IEnumerable<CustomerClipState> GetDataItems(SortMode sortBy = SortMode.None)
        {
            return GetItems(sortBy).Select(c => c.GetModel());
        }

        public IEnumerable<CustomerClipRowBaseViewModel> GetItems(SortMode sortBy = SortMode.None)
        {
            IEnumerable<CustomerClipRowBaseViewModel> enumerable = Clips;
            if (enumerable is ListProxy<CustomerClipRowBaseViewModel> proxy)
            {
                // When Clips is a ListProxy, ToArraySynced takes an array snapshot so the sort and
                // the caller enumerate a fixed array rather than the live proxy.
                enumerable = proxy.ToArraySynced();
            }

            switch (sortBy)
            {
                case SortMode.Order:
                    return enumerable.OrderBy(c => c.Order).ToArray();
                case SortMode.Chronologically:
                    // Chronological order skips the snapshot and walks Timeline.Incidents by
                    // Position, mapping each incident to its row through GetItem.
                    return Timeline.Incidents
                        .OrderBy(i => i.Position)
                        .Select(i => GetItem(i))
                        .ToArray();
            }

            // SortMode.None returns the sequence unsorted, and so does any mode not handled above;
            // that is the live Clips enumerable when it is not a ListProxy.
            return enumerable;
        }
    }
}
