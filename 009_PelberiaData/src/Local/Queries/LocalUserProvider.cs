/*
 * Returns the stored session details and user from local storage for offline use. Each is read
 * from its own store under a fixed key from Constants and unwrapped from its container.
 */
using Pelberia.Data.Local.Storage;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.Queries;
using LanvaLix.Security;
using Pelberia.Data.Composition.OfflineSupport;

namespace Pelberia.Data.Local.Queries;

public class LocalUserProvider : IDataUserProvider
{
    private readonly IPermanentStore<SessionContainer> _sessionStore;
    private readonly IPermanentStore<UserContainer> _userStore;

    public LocalUserProvider(IPermanentStoreFactory permanentStoreFactory)
    {
        _sessionStore = permanentStoreFactory.CreateSessionStore();
        _userStore = permanentStoreFactory.CreateUserStore();
    }

    public async Task<SessionAccess> GetSessionDetails(CancellationToken cancellation = default)
    {
        cancellation.ThrowIfCancellationRequested();

        var session = await _sessionStore.GetAsync<string>(Constants.SessionKey, cancellation).ConfigureAwait(false);

        // Null when no session has been stored; otherwise the container's Payload.
        return session?.Payload;
    }


    public async Task<User> GetUser(CancellationToken cancellation = default)
    {
        cancellation.ThrowIfCancellationRequested();

        var userContainer = await _userStore.GetAsync<string>(Constants.UserKey, cancellation)
            .ConfigureAwait(false);

        // Same pattern as the session: null when no user record exists under the key.
        return userContainer?.Payload;
    }
}
