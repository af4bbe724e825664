/*
 * Tags an inherited count and percentage with one ExportPitchResult.
 */
using Pelberia.Baseball.Data.Contracts.Export;

namespace Pelberia.Baseball.Data.DataExport.PlayerStats
{
    public class PitchResultStat : CountPctBase
    {
        public ExportPitchResult Result { get; set; }
    }
}
