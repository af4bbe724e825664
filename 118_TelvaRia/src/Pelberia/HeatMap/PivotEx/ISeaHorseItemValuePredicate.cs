/*
 * A seahorse predicate that also carries a settable IComparable Value.
 */
using System;

namespace Pelberia.HeatMap.PivotEx
{
	public interface ISeaHorseItemValuePredicate : ISeahorseItemPredicate
	{
		IComparable Value { get; set; }
	}
}
