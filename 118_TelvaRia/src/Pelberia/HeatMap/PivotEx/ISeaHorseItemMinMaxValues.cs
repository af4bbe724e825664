/*
 * Contract returning comparable min and max for seahorse items, plus a bool.
 */
using System;
using System.Collections.Generic;

namespace Pelberia.HeatMap.PivotEx
{
	public interface ISeaHorseItemMinMaxValues
	{
		bool FindMinMaxValues(IEnumerable<SeahorseItem> shItems, out IComparable min, out IComparable max);
	}
}
