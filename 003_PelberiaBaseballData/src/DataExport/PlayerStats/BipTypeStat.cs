/*
 * Tags an inherited count and percentage with one ExportBipType.
 */
using Pelberia.Baseball.Data.Contracts.Export;

namespace Pelberia.Baseball.Data.DataExport.PlayerStats
{
    public class BipTypeStat : CountPctBase
    {
        public ExportBipType Type { get; set; }
    }
}
