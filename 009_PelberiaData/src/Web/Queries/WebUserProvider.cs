using Pelberia.Client;
using Pelberia.Client.Data;
using Pelberia.Client.Web;
using Pelberia.Data.Queries;
using LanvaLix.Editor;
using LanvaLix.Security;

namespace Pelberia.Data.Web.Queries;

/// <summary>
///     Provides user session details by interacting with the Synergy client.
/// </summary>
public class WebUserProvider(
    Func<CancellationToken, ISynergyClient> clientFactoryLocator,
    IUserContext userContext,
    Func<CancellationToken, CancellationToken> ctsFactory) : IDataUserProvider
{
    /// <summary>
    ///     Retrieves session details for the currently authenticated user.
    /// </summary>
    /// <param name="cancellation">A token to cancel the operation.</param>
    /// <returns>A <see cref="SessionAccess" /> object containing user details, or null if the request fails.</returns>
    public async Task<SessionAccess?> GetSessionDetails(CancellationToken cancellation = default)
    {
        // The client is resolved per call from the caller's token, so each request uses whatever
        // client the factory hands out for that token.
        var response = await clientFactoryLocator(cancellation)
            .Security
            .Users
            .GetMeUser(cancellation);

        // A failed lookup yields null rather than an exception, unlike GetUser, which throws.
        if (response.Failed)
        {
            return null;
        }

        // Site is always null here; only the customer, scope, creation time and user id come from
        // the response.
        return new SessionAccess()
        {
            CustomerID = response.Result!.Iid,
            Scope = response.Result.Scope.Select(s => s).ToArray(),
            Site = null,
            Created = response.Result.Created,
            UserId = response.Result.Id
        };
    }

    /// <summary>
    ///     Retrieves details for the current user.
    /// </summary>
    /// <param name="cancellation">A token to cancel the operation.</param>
    /// <returns>A <see cref="User" /> object for the current user.</returns>
    public async Task<User> GetUser(CancellationToken cancellation = default)
    {
        var synergyClient = clientFactoryLocator(cancellation);

        // The current user must be set before this call; the client is already resolved, but no
        // request is sent without a user id.
        if (userContext.Current is null)
        {
            throw new DataException("No user has been set.");
        }

        var response = await synergyClient
            .Security
            .Users
            .Get(userContext.Current.UserId, ctsFactory(cancellation));

        // Throws on a failed response, so the result after this line is treated as present.
        ServiceResponseChecker.ThrowIfFailedWhile(response, "retrieving current user details");
        return response.Result!;
    }
}
