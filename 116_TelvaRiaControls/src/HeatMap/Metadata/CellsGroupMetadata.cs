/*
 * Sets a cell's group by keeping a match count per group name in the cell's custom metadata and
 * choosing the highest count.
 */
using System.Collections.Generic;
using System.Linq;

namespace TelvaRia.Controls.HeatMap.Metadata
{
    public class CellsGroupMetadata : CellsMetadataBase
    {
        public string CellGroup { get; set; }

        public override void ProcessCellInRegion(CellInRegionInfo cell)
        {
            Dictionary<string, int
            > dic = null;
            if (cell.Cell.CustomMetadata.TryGetValue("CellGroup", out object value))
                dic = value as Dictionary<string, int>;

            if (dic == null)
            {
                dic = new Dictionary<string, int>();
                cell.Cell.CustomMetadata["CellGroup"] = dic;
            }

            // Processing the same group again replaces its count; it does not add to it. Example:
            // stored {A:5} plus B with 7 sorts as B, A, so CellGroup becomes B. Equal counts go to
            // the name that sorts first.
            dic[CellGroup] = cell.MatchCount;
            var ordered = dic.OrderByDescending(g => g.Value).ThenBy(g => g.Key).ToArray();
            cell.Cell.CellGroups = ordered.ToDictionary(v => v.Key, v => v.Value);

            cell.Cell.CellGroup = ordered.First().Key;
        }
    }
}
