/*
 * A selectable facet tied to one value. Its Count is the number of items its predicate does not
 * filter for that value, and DisplayName shows the name with that count. UpdateState recomputes
 * Count from a new set of items. The Count setter also notifies DisplayName and Enabled, because
 * both derive from Count.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ReactiveUI;
using Pelberia.Common;

namespace Pelberia.Filtering
{
    public class ValueFilterFacet<T, TValue> : SelectableModel<TValue>, IValueFilterFacet<T, TValue>
    {
        private readonly Func<string> _getName;
        private int _count;

        public ValueFilterFacet(IFilterFacetGroup<T> parent, TValue model, IValueFilterPredicate<T, TValue> predicate, bool selected = false)
            : this(parent, model, model.ToString, predicate, selected)
        {
        }

        public ValueFilterFacet(IFilterFacetGroup<T> parent, TValue model, Func<string> getName, IValueFilterPredicate<T, TValue> predicate, bool selected = false)
            : base(model, selected)
        {
            if (getName == null)
                throw new ArgumentNullException(nameof(getName));

            _getName = getName;

            CommonContract.Requires<ArgumentNullException>(parent != null);
            CommonContract.Requires<ArgumentNullException>(predicate != null);

            Predicate = predicate;
            Parent = parent;
        }

        public int Count
        {
            get { return _count; }
            set
            {
                if (_count == value)
                    return;

                _count = value;
                this.RaisePropertyChanged(nameof(Count));
                this.RaisePropertyChanged(nameof(DisplayName));
                this.RaisePropertyChanged(nameof(Enabled));
            }
        }

        /// <summary>
        /// Evaluated on each access, so the name follows the delegate rather than a stored string.
        /// </summary>
        public virtual string Name => _getName();

        /// <summary>
        /// For example, the name "Left" with Count 3 shows "Left (3)".
        /// </summary>
        public virtual string DisplayName => $"{Name} ({Count})";

        public bool Enabled => Count > 0;

        public IValueFilterPredicate<T, TValue> Predicate { get; }

        public IFilterFacetGroup<T> Parent { get; }

        public virtual void UpdateState(IEnumerable<T> items)
        {
            // Counts the items the predicate keeps for Model. Assigning through the setter raises
            // the change notifications.
            Count = items.Count(x => !IsFiltered(x));
        }

        public bool IsFiltered(T item) => Predicate.IsFiltered(item, Model);
    }
}
