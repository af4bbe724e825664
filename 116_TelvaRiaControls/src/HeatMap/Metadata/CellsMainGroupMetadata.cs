/*
 * Chooses a cell's main group the same way group selection works, but keeps its own per-cell count
 * table and stores only the winning name, not the ordered table.
 */
using System.Collections.Generic;
using System.Linq;

namespace TelvaRia.Controls.HeatMap.Metadata
{
    public class CellsMainGroupMetadata : CellsMetadataBase
    {
        public string CellGroup { get; set; }

        public override void ProcessCellInRegion(CellInRegionInfo cell)
        {
            Dictionary<string, int
            > dic = null;
            if (cell.Cell.CustomMetadata.TryGetValue("CellMainGroup", out object value))
                dic = value as Dictionary<string, int>;

            if (dic == null)
            {
                dic = new Dictionary<string, int>();
                cell.Cell.CustomMetadata["CellMainGroup"] = dic;
            }

            // The table stays on the cell between rules, so counts from several main-group rules
            // compete. Ties go to the name that sorts first.
            dic[CellGroup] = cell.MatchCount;
            var ordered = dic.OrderByDescending(g => g.Value).ThenBy(g => g.Key).ToArray();
            cell.Cell.CellMainGroup = ordered.First().Key;
        }
    }
}
