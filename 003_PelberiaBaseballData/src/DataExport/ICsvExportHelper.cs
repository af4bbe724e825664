/*
 * Declares asynchronous export to a CSV file at a given path, either of a sequence of events or of
 * one player's stats.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Pelberia.Baseball.DataContracts;
using Pelberia.Baseball.Data.DataExport.PlayerStats;

namespace Pelberia.Baseball.Data.DataExport
{
    public interface ICsvExportHelper
    {
        Task WriteEventsToCsv(string filePath, IEnumerable<IEventEntity> events, bool includeVideoFields, bool isGame);

        Task WriteStatsToCsv(string filePath, BatballPlayerStatsEntity stats, bool isBaseball);
    }
}
