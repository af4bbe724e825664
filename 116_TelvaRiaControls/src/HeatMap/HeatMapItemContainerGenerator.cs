/*
 * Creates containers for heat map layer items on top of the recycling generator. Items that are
 * already controls serve as their own containers. New containers are prepared by the owning
 * HeatMapLayerControl, and containers removed by Dematerialize or Clear are handed back to it for
 * cleanup before the removed list is returned.
 */
using Avalonia;
using Pelberia.Controls.Generators;
using System.Collections.Generic;
using Avalonia.Controls;
using Avalonia.Controls.Generators;
using Avalonia.Controls.Templates;

namespace TelvaRia.Controls.HeatMap
{
    public class HeatMapItemContainerGenerator<T> : RecyclingItemContainerGenerator<T>
        where T : HeatMapLayerItem, new()
    {
        private HeatMapLayerControl _owner;

        public HeatMapItemContainerGenerator(HeatMapLayerControl owner, AvaloniaProperty contentProperty)
            : base(
                owner: owner,
                contentProperty: contentProperty,
                contentTemplateProperty: ContentControl.ContentTemplateProperty)
        {
            this._owner = owner;
        }

        protected override Control CreateContainer(object item)
        {
            if (item is Control)
            {
                return (item as Control);
            }
            else
            {
                ((IRecyclingItemsPresentersHost)Owner).ContainersCache.CanPopContainerFromCache(item);
                // The base generator creates the container. The owner then prepares it for this
                // item before it is returned.
                var element = (HeatMapLayerItem)base.CreateContainer(item);
                this._owner.PrepareContainerInternal(element, item);
                return element;
            }
        }

        public override IEnumerable<ItemContainerInfo> Dematerialize(int startingIndex, int count)
        {
            var remaining = base.Dematerialize(startingIndex, count);
            Removing(remaining);
            return remaining;
        }

        public override IEnumerable<ItemContainerInfo> Clear()
        {
            var removed = base.Clear();
            Removing(removed);
            return removed;
        }

        /// <summary>
        /// Each removed container and its item go to the owner, so layer-specific state is cleared
        /// in the same call that removes them.
        /// </summary>
        private void Removing(IEnumerable<ItemContainerInfo> items)
        {
            foreach (var info in items)
            {
                _owner.ClearContainerForItemOverrideInternal((AvaloniaObject)info.ContainerControl, info!.Item!);
            }
        }
    }
}
