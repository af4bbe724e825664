/*
 * Reads the logger tickets for a game id and sends a fingerprint, both asynchronously.
 */
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Data.Service;

public interface ILoggerDataService
{
    Task<IEnumerable<Ticket>> GetLoggerTickets(string gameId, CancellationToken cancellationToken = default);
    
    Task SendFingerprint();
}
