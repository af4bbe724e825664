/*
 * Writes CSV files from either event records or a single player-stats record, choosing a CsvHelper
 * class map from the caller's flags and handing it to one shared writer that formats with
 * invariant culture. Event exports pick a game or practice map, while stats exports wrap their one
 * record in a list.
 */
using System.Globalization;
using CsvHelper;
using CsvHelper.Configuration;
using Pelberia.Baseball.Data.DataExport.PlayerStats;
using Pelberia.Baseball.DataContracts;

namespace Pelberia.Baseball.Data.DataExport;

public class CsvExportHelper : ICsvExportHelper
{
    public Task WriteEventsToCsv(string filePath, IEnumerable<IEventEntity> events, bool includeVideoFields, bool isGame)
    {
        // Both maps receive includeVideoFields, so only the map type depends on isGame.
        ClassMap map = isGame ?  new BatballEventEntityExportMap(includeVideoFields) : new PracticeEventEntityExportMap(includeVideoFields);
        return WriteRecords(filePath, map, events);
    }

    public Task WriteStatsToCsv(string filePath, BatballPlayerStatsEntity stats, bool isBaseball)
    {
        var classMap = new BatballPlayerStatsExportMap(isBaseball);
        // Passing null for the events argument makes WriteRecords take its stats branch.
        return WriteRecords(filePath, classMap, null, new List<BatballPlayerStatsEntity>() { stats });
    }

    private static async Task WriteRecords(string filePath, ClassMap map, IEnumerable<IEventEntity>? eventsData = null,
        IEnumerable<BatballPlayerStatsEntity>? statsData = null)
    {
        var config = new CsvConfiguration(CultureInfo.InvariantCulture);
        // This constructor overwrites any existing file at filePath.
        await using var writer = new StreamWriter(filePath);
        var csv = new CsvWriter(writer, config, false);
        csv.Context.RegisterClassMap(map);
        // If both sequences are supplied, only the events are written.
        if (eventsData != null)
        {
            await csv.WriteRecordsAsync(eventsData);
        }
        else
        {
            await csv.WriteRecordsAsync(statsData);
        }
    }
}
