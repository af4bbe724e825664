/*
 * Reads operations data from the web client, such as jobs, logger tickets, logging configuration
 * and game trackers, and sends baseball logger tracking records. The Local, GetPendingRequests and
 * Delete members always throw InvalidOperationException on this provider. The other reads return
 * the response's Result without calling ThrowIfFailed.
 */
using Pelberia.Client;
using LanvaLix.Operations;
using LanvaLix.Payroll;
using LanvaLix.Ticketing;
using LanvaLix.Operations.WorkflowConfigurations;
namespace Pelberia.Baseball.Data.Provider.Web;

sealed internal class WebOperationsDataProvider : WebDataProviderBase ,IOperationsDataProvider
{
    internal WebOperationsDataProvider(Pelberia.Client.ISynergyClient webClient) : base(webClient)
    {
    }

    IOperationsDataProvider IOperationsDataProvider.Local => throw new InvalidOperationException();

    public async Task<Job?> GetJob(string jobId,CancellationToken cancellation=default)
    {

        var response = await _webClient.Operations.Jobs.Get(jobId,cancellationToken: cancellation);
        return response.Result;

    }
    public async Task<IEnumerable<Ticket>> GetLoggerTickets(string gameId,CancellationToken cancellation = default)
    {
        // The filter asks for the game's general turnstile tickets, including checked-out and
        // invalid ones. Since the token is not passed to GetFiltered, WaitAsync only stops the
        // wait when cancelled.
        var result = await _webClient.Ticketing.Ticket.GetFiltered(new GetTicketList { 
            GameId = gameId,
            PurchaseItemType = LanvaLix.TurnstileType.General,
            IncludeCheckedOut=true,
            ReturnInvalidTickets=true
        }).WaitAsync(cancellation);


        return result.Result;
    }
    public Task<BatballLoggerGameLoggingConfiguration> GetLoggingConfiguration( string gameId,CancellationToken cancellation = default)
        => _webClient.Operations.BatballLoggerConfigurations.GetConfiguration(gameId, cancellation ).DefaultOn404();
    
    /// <summary>
    /// Game trackers are looked up by the numeric gameIid, not by a string game id.
    /// </summary>
    public async Task<GameTracker?> GetGameTracker(uint gameIid,CancellationToken cancellation=default)
    {
        var response =await _webClient.Operations.GameTracker.GetByIid(gameIid, cancellation);
        return response.Result;
    }
    
    public async Task<IEnumerable<Job>> GetByAssignee(string userId, CancellationToken cancellation = default)
    {
        var response = await _webClient.Operations.Jobs.GetByAssignee(userId);
        return response.Result;
    }
    

    Task<IEnumerable<BaseballLoggerTracking>> IOperationsDataProvider.GetPendingRequests(CancellationToken cancellation) => throw new InvalidOperationException();

    public Task Save(BaseballLoggerTracking record)
    {
        // Id is cleared on the object returned by CloneJson before it is sent, so TrackActivity
        // gets a record without an Id.
        var r = record.CloneJson(null);
        r.Id = null;
        return _webClient.Operations.BaseballLoggerTracking.TrackActivity(r);
    }

    Task IOperationsDataProvider.Delete(string id) => throw new InvalidOperationException();
}
