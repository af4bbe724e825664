/*
 * Contract for a condition on one VariantField of a seahorse item, with overlap comparison and
 * serialization.
 */
namespace Pelberia.HeatMap.PivotEx;

public interface ISeahorseItemPredicate
{
	VariantField Field { get; }

    bool Equals(object otherPredicate);
	int GetHashCode();
	/// <summary>
	/// The bool? return allows null as a third result beside true and false.
	/// </summary>
	bool? IsOverlapOf(ISeahorseItemPredicate otherPredicate);
	bool SeahorseItemSatisfiesCondition(SeahorseItem shItem);
	void SerializePredicate(CollectionFragmentBuilder cfb);
}
