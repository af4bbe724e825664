/*
 * Produces names for zone spray charts and tabs: new names, defaults built from a data filter and
 * a player name, a legacy default, duplicate names, and a filter summary text.
 */
using Pelberia.Baseball.Model.DataFilters;

namespace Pelberia.Baseball.Core.Services;

public interface IZoneSprayChartNamingService
{
    string GetNewChartName();
    string GetDefaultChartName(DataFilter filter, string mainPlayerName);
    string GetDefaultLegacyChartName(DataFilter filter, string mainPlayerName);
    string GetFilterSummary(DataFilter filter);
    /// <summary>
    /// Receives the other chart names along with the name being duplicated.
    /// </summary>
    string GetDuplicateChartName(string nameToDuplicate, string[] otherChartNames);
    string GetNewTabName();
    string GetDefaultTabName(DataFilter filter, string mainPlayerName);
}
