/*
 * Tags an inherited count and percentage with one ExportBipResult.
 */
using Pelberia.Baseball.Data.Contracts.Export;

namespace Pelberia.Baseball.Data.DataExport.PlayerStats
{
    public class BipResultStat : CountPctBase
    {
        public ExportBipResult Result { get; set; }
    }
}
