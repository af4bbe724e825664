/*
 * Contract for one item on a heat map layer, wrapping a data item and tracking its layer, cell,
 * flags and positions.
 */
using Avalonia;
using Newtonsoft.Json.Linq;

namespace Pelberia.Controls.HeatMap.Contracts
{
	public interface IHeatMapLayerItem
	{
		HeatMapPossitionGridCell Cell { get; set; }
		object DataItem { get; set; }
		bool IsMouseOver { get; set; }
		bool IsSelected { get; set; }
		bool IsVisible { get; set; }
		IHeatMapLayer Layer { get; set; }
		Point LogicalPosition { get; set; }
		/// <summary>
		/// The Original* members sit beside the current LogicalPosition and Cell, keeping an
		/// element position, a logical position and a cell apart from them.
		/// </summary>
		Point OriginalElementPosition { get; set; }
		Point OriginalLogicalPosition { get; set; }
		string ItemCellType { get; set; }
		string ItemCellGroup { get; set; }
		HeatMapPossitionGridCell OriginalPossitionCell { get; set; }
	}
}
