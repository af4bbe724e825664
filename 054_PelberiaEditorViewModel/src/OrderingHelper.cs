using System;

using System.Collections;

using System.Collections.Generic;

using System.Linq;

using DynamicData.Kernel;

using Pelberia.Client.Controls.Avalonia.DragDrop;

using Pelberia.Editor.Model;

using Pelberia.Editor.Model.Interfaces;

using Pelberia.Editor.Model.Extensions;

using Pelberia.Editor.ViewModel.Panels;

using LanvaLix.Assets;

using LanvaLix.Editor;



namespace Pelberia.Editor.ViewModel
{

    public static class OrderingHelper

    {

        /// <summary>

        /// Sets the order of new template panels with the specified order value.

        /// </summary>

        /// <remarks>The order of the new items might differ from the specified order value if there is a dragged item at this index.</remarks>

        /// <param name="items">New items.</param>

        /// <param name="draggedItems">Items existing at layout.</param>

        /// <param name="order">The order of the new items.</param>

        public static void SetNewItemsOrder<T>(this IEnumerable<T> items, T[] draggedItems, int order)
        {
            // Cast newItems, draggedItems to IOrdered and sort by Order ascending to get the snapshot of the items.
            var itemsProxy = items.OfType<IOrdered>().OrderBy(c => c.Order).ToArray();
            // Dragged items keep their given order, not sorted by Order, so the drag sequence is
            // the sequence they get.
            var draggedItemsOrdered = draggedItems.OfType<IOrdered>().ToArray();
            // Subtract count of dragged items "above" the specified order from the specified order to adjust order value for new items.
            // We need this adjustment because dragged items will be assigned with new order values.
            order -= draggedItemsOrdered.Count(i => i.Order < order);
            // Process the items "above" the specified order.
            var order2 = 1;
            // Orders restart at 1 and stay contiguous. Example: order 5 with two dragged items at
            // 2 and 3 becomes 3, so two untouched items get 1 and 2 and the dragged ones get 3 and
            // 4.
            foreach (var item in
               itemsProxy
               .Where(c => !draggedItemsOrdered.Contains(c))
               .Take(order - 1)
               .ToList()) // We need to keep the current order during the processing, so add .ToList.
            {
                item.Order = order2++;
            }

            // Process dragged items.
            foreach (var item in draggedItemsOrdered)
            {
                item.Order = order2++;
            }

            // Process the items "below" the specified order.
            foreach (var item in itemsProxy.Where(c => !draggedItemsOrdered.Contains(c) && c.Order >= order))
            {
                item.Order = order2++;
            }
        }



        /// <summary>
        /// Returns the Order value a new item should take. An empty list gives 1, Append gives one
        /// past the max, and Prepend gives the min.
        /// </summary>
        public static int GetOrderAtInsertPosition<T>(this IList<T> itemsProxy, InsertPosition insertAt)

            where T : class, IOrdered

        {

            if (itemsProxy.Count == 0)

            {

                return 1;

            }



            if (insertAt.Type == InsertType.AfterAll)

            {

                return itemsProxy.Max(x => x.Order) + 1;

            }



            if (insertAt.Type == InsertType.BeforeAll)

            {

                return itemsProxy.Min(x => x.Order);

            }



            var effect4Position = insertAt.GetEffectivePosition(itemsProxy.Count);

            // A negative or out-of-range position is clamped to the first or last item. In range,
            // the raw Position indexes the list, not the effective one.
            var clip = effect4Position < 0 || insertAt.Position < 0

                           ? itemsProxy.First()

                           : effect4Position >= itemsProxy.Count

                               ? itemsProxy.Last()

                               : itemsProxy[insertAt.Position];



            // After takes the next Order, so the new item lands behind the target.
            return insertAt.Type == InsertType.AfterItem

                       ? clip.Order + 1

                       : clip.Order;

        }



        /// <summary>
        /// With no item under the pointer, a drop on the top goes before index 0 and any other
        /// drop goes after the last of the itemsCount items.
        /// </summary>
        public static InsertPosition GetDropIndex<T>(this IList<T> itemsProxy, DropData dropData, int itemsCount)

            where T : class

        {

            if (dropData.DraggedOverItem is not T draggedOverClipProxy)

            {

                return dropData.DropPosition != DropPosition.Before

                           ? InsertPosition.After(itemsCount - 1)

                           : InsertPosition.Before(0);

            }



            // IndexOf gives -1 if the hovered item is not in this list. GetOrderAtInsertPosition
            // then falls back to the first item.
            var dropIndex = itemsProxy.IndexOf(draggedOverClipProxy);

            return dropData.DropPosition != DropPosition.Before

                       ? InsertPosition.After(dropIndex)

                       : InsertPosition.Before(dropIndex);

        }



        /// <summary>
        /// Sorts by media source index, then segment order, then start time. The sort is stable, so
        /// equal keys keep their input order.
        /// </summary>
        public static IEnumerable<CustomerClipRowBaseViewModel> OrderByTimeline(

            this IEnumerable<CustomerClipRowBaseViewModel> items,

            IEnumerable<MediaSource> mediaSources)

        {
            // Without media sources the input is returned as is, unsorted.
            if (mediaSources == null)
            {
                return items;
            }

            var mediaSourcesArray = mediaSources.AsArray();
            return items
                .OrderBy(item =>
                {
                    var assetId = GetAssetIdFromClip(item);
                    if (assetId != null)
                    {
                        // A source matches by asset id and, when it is segmented, by start time
                        // inside the segment bounds, both ends inclusive.
                        var mediaSource = mediaSourcesArray.Where(ms => ms.MediaIdentifier == assetId &&
                            (ms.Mp4SegmentSettings == null || 
                            (ms.Mp4SegmentSettings.SegmentStartTime <= item.StartTime && item.StartTime <= ms.Mp4SegmentSettings.GetSegmentEndTime())))
                        .FirstOrDefault();
                        if (mediaSource != null)
                        {
                            return Array.IndexOf(mediaSourcesArray, mediaSource);
                        }
                    }

                    // Clips with no asset or no matching source sort with index 0, tied with clips
                    // of the first source.
                    return 0;
                })
                .ThenBy(item =>
                {
						return (item as ITimelineClipViewModel)?.SegmentOrder ?? 0;
                })
                .ThenBy(item => item.StartTime);
        }



        /// <summary>
        /// Finds the first existing clip that the new clip precedes on the timeline. If none, it
        /// appends.
        /// </summary>
        public static InsertPosition GetChronologicalInsertPosition(

            this IList<CustomerClipRowBaseViewModel> itemsProxy,

            CustomerClipRowBaseViewModel newItem,

            IEnumerable<MediaSource> mediaSources)

        {

            if (itemsProxy.Count == 0)

            {

                return InsertPosition.Before(0);

            }



            for (int i = 0; i < itemsProxy.Count; i++)

            {

                CustomerClipRowBaseViewModel existingItem = itemsProxy[i];

                // On a full tie the stable sort keeps newItem first, so it goes before equal
                // items.
                CustomerClipRowBaseViewModel minTimeItem = (new[] {newItem, existingItem}).OrderByTimeline(mediaSources).First();



                if (minTimeItem == newItem)

                {

                    return InsertPosition.Before(i);

                }

            }

            return InsertPosition.After(itemsProxy.Count - 1);
        }
        
        /// <summary>
        /// Prefers the first asset id. If there is none, falls back to the first HyperAsset video
        /// source, else null.
        /// </summary>
        private static string GetAssetIdFromClip(CustomerClipRowBaseViewModel item)
        {
            var assetId = item.GetModel().Data
                .GetAssets()
                .Select(a => a.AssetID)
                .FirstOrDefault();

            if (assetId == null)
            {
                // Check if it has any video assets, if so we can retrive the asset id from there
                var firstHyperAssetByClip =
                    item.GetModel().Data.GetVideoSources()
                        .OfType<HyperAsset>()
                        .FirstOrDefault();

                if (firstHyperAssetByClip == null)
                {
                    return null;
                }

                assetId = firstHyperAssetByClip.Asset.AssetId;
            }

            return assetId;
        }
    }
}
