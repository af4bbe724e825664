using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Client;
using Pelberia.Data.OfflineSupport;
using LanvaLix;
using LanvaLix.Sport;
using Pelberia.Baseball.Data;

namespace Pelberia.Baseball.Data.Provider.Web;

/// <summary>
/// Web provider for referee data operations
/// </summary>
internal sealed class WebRefereeDataProvider(ISynergyClient webClient, IdFactory idFactory) : WebDataProviderBase<Referee>(webClient, idFactory), IRefereeDataProvider
{
    #region IRefereeDataProvider Implementation

    /// <summary>
    /// Retrieves a batch of referees by their ids
    /// </summary>
    /// <param name="ids">The batch of entity ids to retrieve</param>
    /// <param name="cancellation">A token to cancel the operation</param>
    public override async Task<IEnumerable<Referee>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default)
    {
        // Referees are fetched through the general players endpoint, so the results may include
        // other player kinds.
        var referees = await _webClient.GetAll(o => _webClient.Sport.Players.Get(ids, o.Skip, null, cancellation), null, null, cancellation);
        // Only entries that are actually Referee instances are kept; other player kinds are
        // dropped silently, so the result can be shorter than the id set.
        return referees.Where(r => r is Referee).Cast<Referee>();
    }

    /// <summary>
    /// Retrieves a batch of referees by their sport
    /// </summary>
    /// <param name="sportId">The id of the sport whose referees to retrieve</param>
    /// <param name="syncToOffline">True to synchronize online data with the offline reference tables</param>
    /// <param name="cancellation">A token to cancel the operation</param>
    public Task<IEnumerable<Referee>> GetBySport(string sportId, bool syncToOffline = false, CancellationToken cancellation = default) => _webClient.GetAll(o => _webClient.Sport.Players.GetRefereesBySport(sportId, o.Skip, null, cancellation), null, null, cancellation);

    /// <summary>
    /// Creates a batch of referees
    /// </summary>
    /// <param name="entities">The batch of entities to create</param>
    protected override Task<Response<IEnumerable<string>>> InsertCore(IEnumerable<Referee> entities) => _webClient.Sport.Players.Create(entities);

    /// <summary>
    /// Updates a batch of referees
    /// </summary>
    /// <param name="referees">The batch of entities to update</param>
    protected override Task<Response> UpdateCore(IEnumerable<Referee> referees) => _webClient.Sport.Players.Update(referees);
    #endregion
}
