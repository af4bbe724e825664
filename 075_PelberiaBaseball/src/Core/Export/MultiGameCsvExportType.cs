/*
 * Selects what a multi-game CSV export writes: nothing, events or stats.
 */
namespace Pelberia.Baseball.Core.Export;

public enum MultiGameCsvExportType {
   None = -1,
   Events = 0,
   Stats = 1
}
