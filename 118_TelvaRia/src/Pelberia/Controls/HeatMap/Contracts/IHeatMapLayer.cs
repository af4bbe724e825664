/*
 * Contract for one layer of a heat map: it is bound to a host, takes raw data through Items, and
 * exposes them as layer items placed in cells of a position grid, with per-cell limits, selection
 * and visibility settings.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using System.Collections;
using System.Collections.Generic;

namespace Pelberia.Controls.HeatMap.Contracts
{
	public interface IHeatMapLayer
	{
		Thickness Margin { get; }
		double Width { get; }
		double Height { get; }
		int MaximumObjectsPerCell { get; set; }
		IHeatMapHost Host { get; set; }
		bool IsSelectionEnabled { get; set; }
		bool IsVisible { get; set; }
		IEnumerable Items { get; set; }
		IEnumerable<IHeatMapLayerItem> LayerItems { get; }
		string Name { get; }
		bool NormalizeObjectPositions { get; set; }
		HeatMapPossitionGrid PossitionGrid { get; }
		IHeatMapLayerItem CreateHeatMapLayerItemForDataItem(object dataItem);
		HeatMapPossitionGridCell GetCellForLogicalPoint(Point logicalPoint);
		/// <summary>
		/// The filter is optional (nullable), and its delegate type takes a cell, an int and the
		/// same T passed here as state.
		/// </summary>
		HeatMapPossitionGridCell FindClosestCellForLogicalPoint<T>(Point point, T state,  System.Func<HeatMapPossitionGridCell, int, T, bool>? filterPredicate);
		void PrepareInitializeUI();
		void InitializeUI();
		void SetZIndex(IHeatMapLayerItem item, int? zIndex = null);
	}
}
