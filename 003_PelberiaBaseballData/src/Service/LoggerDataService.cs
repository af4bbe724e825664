using Pelberia.Baseball.Data.Mapper;
using Pelberia.Baseball.Data.Provider;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.DataBuilders;

namespace Pelberia.Baseball.Data.Service;

/// <summary>
/// Service for logger mode operations
/// </summary>
public class LoggerDataService : ILoggerDataService
{
    /// <summary>
    /// Protected so derived services can reach the provider and mapper directly.
    /// </summary>
    protected readonly IBaseballDataProvider DataProvider;
    protected readonly DataMapper DataMapper;

    /// <summary>
    /// Initializes a new instance of the <see cref="LoggerDataService"/> class.
    /// </summary>
    /// <param name="dataProvider">The data provider instance.</param>
    public LoggerDataService(IBaseballDataProvider dataProvider)
    {
        DataProvider = dataProvider;
        // The mapper is the shared DataMapper.Instance, not injected, so every service instance
        // maps with the same configuration.
        DataMapper = DataMapper.Instance;
    }

    /// <summary>
    /// Gets logger tickets for a game with optional cancellation support.
    /// </summary>
    /// <param name="gameId">The game ID</param>
    /// <param name="cancellationToken">Optional cancellation token to cancel the operation</param>
    /// <returns>Enumerable of logger tickets</returns>
    public async Task<IEnumerable<Ticket>> GetLoggerTickets(string gameId, CancellationToken cancellationToken = default)
    {
        var ticketApi = await DataProvider.Operations.GetLoggerTickets(gameId, cancellationToken);
        // A null result from the provider leaves ticket null rather than empty, so BuildTickets
        // receives null in that case; each contract ticket is mapped lazily when BuildTickets
        // enumerates it.
        var ticket = ticketApi?.Select(DataMapper.Map<Pelberia.Baseball.DataContracts.Ticketing.Ticket>);

        return ModelBuilder.BuildTickets(ticket);
    }
    
    /// <inheritdoc/>
    public Task SendFingerprint() => DataProvider.Security.SendFingerprint();
}
