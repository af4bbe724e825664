/*
 * Adds filtering of an item's children and a per-item count to the seahorse predicate.
 */
namespace Pelberia.HeatMap.PivotEx
{
	public interface ISeahorseItemPredicateChildrenFilter : ISeahorseItemPredicate
	{
		void SeahorseItemChildrenAddFilter(SeahorseItem shItem);
		void SeahorseItemChildrenRemoveFilter(SeahorseItem shItem);

		int Count(SeahorseItem shItem);
	}
}
