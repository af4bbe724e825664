/*
 * Loads history for one player or for several, by role, data source and filter mode. It also finds
 * secondary players for a data filter.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Data.Service;

public interface IHistoricalDataService
{
    /// <summary>
    /// Returns a plain Task with no result, so the loaded history is not handed back through the
    /// return value.
    /// </summary>
    Task LoadPlayerHistory(Player player, PlayerFilterType playerType, DataSourceType datasource, DataFilterMode mode,
        CancellationToken cancellationToken = default);

    Task LoadPlayersHistory(Player[] players, PlayerFilterType playerType, DataSourceType datasource, DataFilterMode mode,
        CancellationToken cancellationToken = default);
    
    Task<IEnumerable<Player>> GetSecondaryPlayers(DataFilter filter, PlayerFilterType playerType, CancellationToken cancellationToken = default);
}
