/*
 * Extends ItemContainerGenerator so that containers removed, dematerialized or cleared are offered
 * to the host's container cache, and new containers come from that cache whenever it reports one
 * is available. The owner must implement IRecyclingItemsPresentersHost, which supplies the cache
 * and is notified before a cached container is reused and after each batch is cached or released.
 * The static OnContainersMaterialized takes a host control, its logical children and the
 * materialization event args; it adds new containers as logical children and keeps SelectedIndex
 * in step with the containers' IsSelected state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Generators;
using Avalonia.Controls.Presenters;
using Avalonia.LogicalTree;
using Avalonia.Controls.Primitives;

namespace Pelberia.Controls.Generators
{
    public interface IRecyclingItemsPresentersHost : IItemsPresenterHost, Control
    {
        IRecyclingItemContainerCache ContainersCache { get; }
        void NotifyContainerBeforeRecycle(Control container, object item);
        void NotifyContainersCached(IEnumerable<Control> cachedContainers);
        void NotifyContainersRemove(IEnumerable<Control> shouldBeRemoved);
    }

    public class RecyclingItemContainerGenerator<T> : ItemContainerGenerator<T> where T : class, Control, new()
    {
        public RecyclingItemContainerGenerator(
            IRecyclingItemsPresentersHost owner,
            AvaloniaProperty contentProperty,
            AvaloniaProperty contentTemplateProperty)
            : base(owner, contentProperty, contentTemplateProperty)
        {
        }

        public static void OnContainersMaterialized(
            Control control,
            IAvaloniaList<ILogical> logicalChildren,
            ItemContainerEventArgs e)
        {
            List<ILogical> logicalToAdd = new List<ILogical>();
            foreach (var container in e.Containers)
            {
                // Skips containers that are the item object itself and ones already among the
                // logical children, so reused containers are not added twice; additions go in one
                // AddRange.
                if(container.ContainerControl != null && container.ContainerControl != container.Item
                   && !logicalChildren.Contains(container.ContainerControl))
                {
                    logicalToAdd.Add(container.ContainerControl);
                }
            }
            if(logicalToAdd.Count > 0)
                logicalChildren.AddRange(logicalToAdd);

            if (control is SelectingItemsControl)
            {
                var selectingItemsControl = control as SelectingItemsControl;
                
                var oldSelectedIndex = selectingItemsControl.SelectedIndex;
               
                // A materialized container already marked selected wins and its index becomes
                // SelectedIndex; otherwise the old SelectedIndex is mapped into this batch and
                // that container is marked selected.
                var containerIsSelectedInMaterializedContainers = e.Containers.FirstOrDefault(x =>
                    (x.ContainerControl as ISelectable)?.IsSelected == true);

                if (containerIsSelectedInMaterializedContainers != null)
                {
                    selectingItemsControl.SelectedIndex = containerIsSelectedInMaterializedContainers.Index;
                }
                else
				{
                    // Example: SelectedIndex 12 with StartingIndex 10 gives idx 2, the third
                    // container in this batch; an index outside the batch, including -1 for no
                    // selection, leaves selection untouched.
                    var idx = oldSelectedIndex - e.StartingIndex;
                    if (idx >= 0 && idx < e.Containers.Count)
                    {
                        var c = e.Containers[idx];

                        if (c.ContainerControl != null)
                        {
                            if(c.ContainerControl is ISelectable selectable)
                            {
                                selectable.IsSelected = true;
                            }
                        }
                    }
                }            
            }
        }

        public static void OnContainersDematerialized()
        {

        }

        /// <summary>
        /// Each removal path returns the base's container infos unchanged after passing them
        /// through CacheIfNeeded.
        /// </summary>
        public override IEnumerable<ItemContainerInfo> RemoveRange(int startingIndex, int count)
        {
            var t = base.RemoveRange(startingIndex, count);
            CacheIfNeeded(t);
            return t;
        }

        public override IEnumerable<ItemContainerInfo> Dematerialize(int startingIndex, int count)
        {
            var t = base.Dematerialize(startingIndex, count);
            CacheIfNeeded(t);
            return t;
        }

        public override IEnumerable<ItemContainerInfo> Clear()
        {
            var t = base.Clear();
            CacheIfNeeded(t);
            return t;
        }

        /// <summary>
        /// Each container is pushed only while ShouldCacheContainer allows it, so once the cache is
        /// full the rest are reported for removal; both notifications are sent even when their list
        /// is empty.
        /// </summary>
        private void CacheIfNeeded(IEnumerable<ItemContainerInfo> items)
        {
            var shouldBeRemoved = new List<Control>();
            var shouldBeCached = new List<Control>();

            // The constructor accepts only an IRecyclingItemsPresentersHost owner, which this cast
            // relies on.
            var host = ((IRecyclingItemsPresentersHost)Owner);
            var cache = host.ContainersCache;
            foreach (var container in items)
            {
                if (cache.ShouldCacheContainer(container.ContainerControl))
                {
                    cache.PushContainerToCache(container.ContainerControl);
                    shouldBeCached.Add(container.ContainerControl);
                }
                else
                {
                    shouldBeRemoved.Add(container.ContainerControl);
                }
            }

            host.NotifyContainersCached(shouldBeCached);
            host.NotifyContainersRemove(shouldBeRemoved);          
        }

        protected override Control CreateContainer(object item)
        {
            var host = (IRecyclingItemsPresentersHost)Owner;
            var cache = host.ContainersCache;
            // This only decides whether to reuse; which cached container comes back, and whether
            // it was bound to this item, is decided by the cache.
            if (cache.CanPopContainerFromCache(item))
            {
                var cachedContainer = cache.PopContainerFromCache(item);
                // A container bound to a different item has its DataContext cleared before the
                // host is notified, so NotifyContainerBeforeRecycle does not see the old item's
                // data context.
                if (!Equals(cachedContainer.DataContext, item))
                {
                    (cachedContainer as AvaloniaObject).ClearValue(Control.DataContextProperty);
                }

                host.NotifyContainerBeforeRecycle(cachedContainer, item);
                // Content is set through the content property given to the constructor, then
                // DataContext is set to the new item.
                cachedContainer.SetValue(ContentProperty, item);
                cachedContainer.DataContext = item;

                return cachedContainer;
            }
            else
            {
                return base.CreateContainer(item);
            }
        }

    }
}
