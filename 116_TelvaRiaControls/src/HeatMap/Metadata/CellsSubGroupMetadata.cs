using System.Collections.Generic;
using System.Linq;

namespace TelvaRia.Controls.HeatMap.Metadata
{
    public class CellsSubGroupMetadata : CellsMetadataBase
    {
        public string CellSubGroup { get; set; }

        public override void ProcessCellInRegion(CellInRegionInfo cell)
        {
            Dictionary<string, int> dic = null;
            if (cell.Cell.CustomMetadata.TryGetValue("CellSubGroup", out object value))
                dic = value as Dictionary<string, int>;

            if (dic == null)
            {
                dic = new Dictionary<string, int>();
                cell.Cell.CustomMetadata["CellSubGroup"] = dic;
            }

            // Counts live under the "CellSubGroup" key, separate from the group counts, so each
            // can be cleared on its own.
            dic[CellSubGroup] = cell.MatchCount;
            var ordered = dic.OrderByDescending(g => g.Value).ThenBy(g => g.Key).ToArray();
            cell.Cell.CellSubGroups = ordered.ToDictionary(k => k.Key, v => v.Value);

            // A sub-group whose name starts with the cell's current group is preferred over a
            // higher-counted foreign one. This relies on the group being assigned before the
            // sub-group; with a null CellGroup no sub-group is preferred.
            var cgr = ordered.FirstOrDefault(g => cell.Cell.CellGroup != null && g.Key.StartsWith(cell.Cell.CellGroup)).Key;
            // If no sub-group matches, the highest-counted one is used, with ties going to the key
            // that sorts first.
            cell.Cell.CellSubGroup = cgr ?? ordered.First().Key;
        }
    }
}
