/*
 * Contract that filters a sequence of heat map shots into another sequence.
 */
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using System.Collections.Generic;

namespace Pelberia.HeatMap.PivotEx
{
	public interface IHeatMapShotPredicate
	{
		IEnumerable<HeatMapShot> FilterHeatMapShots(IEnumerable<HeatMapShot> shots);
	}
}
