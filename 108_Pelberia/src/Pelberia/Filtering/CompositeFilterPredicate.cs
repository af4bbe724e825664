/*
 * Combines several predicates into one, handing the list and UseOr, true by default here, to
 * IsFilteredMany for each item.
 */
using ReactiveUI;

namespace Pelberia.Filtering
{
    public class CompositeFilterPredicate<T> : IFilterPredicate<T>
    {
        public bool UseOr { get; set; } = true;

        public IReactiveList<IFilterPredicate<T>> Predicates { get; } = new ReactiveList<IFilterPredicate<T>>();

        public CompositeFilterPredicate()
        {
        }

        public CompositeFilterPredicate(params IFilterPredicate<T>[] predicates)
        {
            Predicates.AddRange(predicates);
        }

        public CompositeFilterPredicate(IReactiveList<IFilterPredicate<T>> predicates)
        {
            // The given list is used as is, not copied, so later changes to it change filtering.
            Predicates = predicates;
        }

        public bool IsFiltered(T item) => Predicates.IsFilteredMany(item, UseOr);

        public override string ToString()
        {
            // Joins each predicate's ToString with "&", for example "a&b".
            return string.Join("&", Predicates);
        }
    }
}
