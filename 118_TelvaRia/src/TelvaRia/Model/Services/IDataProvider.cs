/*
 * Combines team queries, raw API access and cache clearing, and adds clearing with the token and
 * fetching the user for a token.
 */
namespace TelvaRia.Model.Services;

using System.Threading;
using System.Threading.Tasks;

public interface IDataProvider : ITeamsService, IRawAPIFactory, ICache
{
    void ClearCacheAndToken();

    Task<User> GetUserAndSetToken(string accessToken, CancellationToken cancellationToken = default);
}
