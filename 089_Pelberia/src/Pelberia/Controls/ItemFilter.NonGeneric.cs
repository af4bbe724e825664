using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Controls
{
    /// <summary>
    /// The filters set on a source by several parties (each under its own sender key): an item
    /// conforms when every filter lets it through. Changed is raised on every change of the set.
    /// </summary>
    public class ItemFilter
    {
        private readonly Dictionary<object, ItemFilterDelegate> _filters = new(ReferenceEqualityComparer.Instance);

        public event EventHandler Changed;

        internal virtual bool IsConform(object item) => _filters.Values.ToArray().All(filter => filter(item));

        /// <summary>Sets the sender's filter, replacing the one it set before; a null filter drops it.</summary>
        public void AddOrUpdate(object sender, ItemFilterDelegate filter)
        {
            if (filter == null)
                _filters.Remove(sender);
            else
                _filters[sender] = filter;
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Drops every filter and keeps only the sender's.</summary>
        public void Reset(object sender, ItemFilterDelegate filter)
        {
            _filters.Clear();
            _filters[sender] = filter;
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
