/*
 * Holds one grid cell's geometry, its enabled flag and its layer items, plus a string-keyed
 * metadata store. The group and type properties read and write that store under their own names,
 * so they appear in the ToString dump alongside any other entries. Hover and selection are passed
 * on to the cell's items, and reading them back is answered from those items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;

namespace Pelberia.Controls.HeatMap.Contracts
{
	public class HeatMapPossitionGridCell
	{
		private bool _isSelected;
		private IDictionary<string, object> _cellMetadata = new Dictionary<string, object>();
		private IDictionary<string,object> _customMetadata = new Dictionary<string, object>();
		
		public HeatMapPossitionGridCell(HeatMapPossitionGrid grid)
		{
			// Seeds every metadata-backed property except CellMainGroup, which reads as null until
			// it is set.
			Items  = new HashSet<IHeatMapLayerItem>();
			Grid = grid;
			CellGroup = "";
			CellType = "";
			CellSubGroup = "";
			CellGroups = new Dictionary<string, int>();
			CellSubGroups = new Dictionary<string, int>();
		}

		public Dictionary<string,int> CellGroups
		{
			get{ return this.GetCellMetadataValueOrDefault<Dictionary<string, int>>("CellGroups"); }
			set { SetCellMetadataValue("CellGroups", value); }
		}

		public Dictionary<string, int> CellSubGroups
		{
			get { return this.GetCellMetadataValueOrDefault<Dictionary<string, int>>("CellSubGroups"); }
			set { SetCellMetadataValue("CellSubGroups", value); }
		}

		public string CellSubGroup
		{
			get { return this.GetCellMetadataValueOrDefault<string>("CellSubGroup"); }
			set { SetCellMetadataValue("CellSubGroup", value); }
		}

		public string CellMainGroup
		{
			get { return this.GetCellMetadataValueOrDefault<string>("CellMainGroup"); }
			set { SetCellMetadataValue("CellMainGroup", value); }
		}

		public string CellGroup
		{
			get { return this.GetCellMetadataValueOrDefault<string>("CellGroup"); }
			set { SetCellMetadataValue("CellGroup", value); }
		}

		public string CellType
		{
			get { return this.GetCellMetadataValueOrDefault<string>("CellType"); }
			set { SetCellMetadataValue("CellType", value); }
		}

		
		public IDictionary<string,object> CellMetadata
		{
			get { return _cellMetadata; }
		}

		public IDictionary<string, object> CustomMetadata
		{
			get { return _customMetadata; }
		}

		public int Col { get; set; }

		public HeatMapPossitionGrid Grid { get; private set; }

		public bool IsEnabled { get; set; }

		/// <summary>
		/// Reading returns false when there are no items, and writing is ignored while the cell is
		/// disabled.
		/// </summary>
		public bool IsMouseOver
		{
			get
			{
				return Items.Any(o => o.IsMouseOver);
			}
			set
			{
				if (IsEnabled)
				{
					foreach (var heatMapLayerItem in Items)
					{
						heatMapLayerItem.IsMouseOver = value;
					}
				}
			}
		}

		public bool IsSelected
		{
			// With no items the stored flag is returned. Once items exist, the cell counts as
			// selected if any item is selected, whatever _isSelected holds.
			get
			{
				if (!Items.Any())
					return _isSelected;
				return Items.Any(o=>o.IsSelected);
			}
			set
			{
				if (IsEnabled)
				{
					foreach (var heatMapLayerItem in Items)
					{
						heatMapLayerItem.IsSelected = value;
					}
					_isSelected = value;
				}
			}
		}

		public Point MiddlePoint { get; set; }

		public ICollection<IHeatMapLayerItem> Items { get; private set; }

		public Rect Rect { get; set; }

		public int Row { get; set; }

		public object Tag { get; set; }

		public virtual bool ContainsPoint(Point point)
		{
			return Rect.Contains(point);
		}

		public void SetCellMetadataValue(string key, object value)
		{
			// Removing before adding replaces an existing key instead of letting Add throw on the
			// duplicate.
			if (CellMetadata.ContainsKey(key))
			{
				CellMetadata.Remove(key);
			}
			CellMetadata.Add(key, value);
		}

		/// <summary>
		/// A stored value of another type throws InvalidCastException, and a missing key gives
		/// default(T), which is null for the string properties.
		/// </summary>
		public T GetCellMetadataValueOrDefault<T>(string key)
		{
			object v = null;
			if (CellMetadata.TryGetValue(key, out v))
			{
				return (T)v;
			}

			return default(T);
		}

		public override string ToString()
		{
			// Converts the middle point and the size to logical units through Grid.Host, so the
			// grid needs a host set before this is called.
			var midPointLogical = Grid.Host.ElementToLogicalPoint(MiddlePoint);
			return string.Format("Row: {0}; Col: {1}; MiddlePoint: X={2};Y={3};LMP: X={11} {15};Y={12} {15}\nRect:X={4};Y={5};Width={6};Height={7}; Logical: Width={13} {15};Height={14} {15}\n{18};\nIsEnabled: {8}; IsSelected={16}; Objects Count={17}", Row, Col, MiddlePoint.X, MiddlePoint.Y, Rect.X, Rect.Y, Rect.Width, Rect.Height, IsEnabled, CellGroup, CellType,
							midPointLogical.X, midPointLogical.Y, Grid.Host.ElementToLogicalValue(this.Rect.Width), Grid.Host.ElementToLogicalValue(this.Rect.Height), 
								Grid.Host.HeatMapUnit, IsSelected,Items.Count,string.Join(";",CellMetadata.Select(kv=>string.Format("{0}={1}",kv.Key,GetStringValue(ref kv)))));
		}

		private string GetStringValue(ref KeyValuePair<string, object> kv)
		{
			// Dictionary values print as key:value pairs joined by commas: CellGroups {A:2, B:5}
			// gives "A:2,B:5". Any other non-string value becomes null, which string.Format shows
			// as empty.
			if (kv.Value is IDictionary<string,int>)
			{
				return string.Join(",",
					(kv.Value as IDictionary<string, int>).Select(k => string.Format("{0}:{1}", k.Key, k.Value)));
			}

			return kv.Value as string;
		}
	}

	
}
