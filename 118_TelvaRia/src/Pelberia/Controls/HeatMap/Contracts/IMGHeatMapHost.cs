/*
 * Extends the heat map host with multi-game state, zone building from shots and cell-group
 * converter setup.
 */
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.HeatMap.Model;
using System.Collections;
using System.Collections.Generic;

namespace Pelberia.Controls.HeatMap.Contracts
{
	public interface IMGHeatMapHost : IHeatMapHost
	{
		IEnumerable ObjectsItemsSource { get; }
		HeatMapShowType HeatMapShowType { get; }
		ZoomPanState ZoomPanState { get; }
		HeatMapInfo HeatMapInfo { get; set; }
		/// <summary>
		/// T must derive from HeatMapZone and have a parameterless constructor; the result is an
		/// array of T.
		/// </summary>
		T[] BuildHeatMapZonesFromShots<T>(IEnumerable<HeatMapShot> teamShots) where T : HeatMapZone, new();
		void InitializeCellGroupConverters(IEnumerable<HeatMapZoneRanges> ranges, bool offensive);
	}
}
