/*
 * Bounded container pool: containers are appended at the tail while fewer than
 * MaxCacheContainersCount are held, and popping prefers a container whose DataContext equals the
 * requested item, else the most recently pushed one. CanPopContainerFromCache ignores the item and
 * only checks that the pool is non-empty, which PopContainerFromCache needs because it reads
 * Last.Value.
 */
using Avalonia.Controls;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Controls.Generators
{
    public interface IRecyclingItemContainerCache
    {
        bool ShouldCacheContainer(Control container);
        void PushContainerToCache(Control container);
        Control PopContainerFromCache(object item);
        bool CanPopContainerFromCache(object item);
    }

    public class RecyclingItemsContainerCache : IRecyclingItemContainerCache
    {
        /// <summary>
        /// Lowering this below the current count keeps existing entries but blocks further pushes.
        /// </summary>
        public int MaxCacheContainersCount { get; set; } = 50;

        private LinkedList<Control> _cachedContainers = new LinkedList<Control>();

        public bool CanPopContainerFromCache(object item)
        {
            return _cachedContainers.Count > 0;
        }

        public Control PopContainerFromCache(object item)
        {
            var cachedContainer = _cachedContainers.FirstOrDefault(v => Equals(v.DataContext, item));
            if (cachedContainer != null)
            {
                _cachedContainers.Remove(cachedContainer);
                return cachedContainer;
            }

            // Fallback is last-in, first-out.
            cachedContainer = _cachedContainers.Last.Value;
            _cachedContainers.RemoveLast();
            return cachedContainer;
        }

        public void PushContainerToCache(Control container)
        {
            _cachedContainers.AddLast(container);
        }

        public bool ShouldCacheContainer(Control container)
        {
            return _cachedContainers.Count < MaxCacheContainersCount;
        }
    }
}
