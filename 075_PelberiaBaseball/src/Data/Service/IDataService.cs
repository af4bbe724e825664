/*
 * Groups the data services behind one object, so callers reach players, teams, games, practice,
 * history, reports, sport, assets, logging, offline data, events and configuration through its
 * properties. The cache can be cleared asynchronously with a single call.
 */
using System.Threading.Tasks;

namespace Pelberia.Baseball.Data.Service;

public interface IDataService
{
    IPlayersDataService Players { get; }
    ITeamsDataService Teams { get; }
    IGamesDataService Games { get; }
    IPracticeSessionsDataService PracticeSessions { get; }
    IHistoricalDataService Historical { get; }
 
    IReportsDataService Reports { get; }
    ISportDataService Sport { get; }
    
    IAssetsDataService Assets { get; }

    ILoggerDataService Logger { get; }

    IOfflineDataService Offline { get; }

    IEventsDataService Events { get; }

    IPracticeSessionEventsDataService PracticeSessionEvents { get; }

    IColumnsConfigurationDataService ColumnsConfiguration { get; }

    IVelocityUnitsConfigurationDataService VelocityUnitsConfiguration { get; }

    Task ClearCache();
}
