/*
 * Tags an inherited count and percentage with one ExportNonBipResult.
 */
using Pelberia.Baseball.Data.Contracts.Export;

namespace Pelberia.Baseball.Data.DataExport.PlayerStats
{
    public class NonBipResultStat : CountPctBase
    {
        public ExportNonBipResult Result { get; set; }
    }
}
