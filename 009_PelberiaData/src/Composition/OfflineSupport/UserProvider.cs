/*
 * Combines a local and a web user provider behind one IDataUserProvider. Each query passes both
 * providers' fetches to an IFlow, along with a callback that saves the online result into a
 * permanent store, so the flow decides which source answers and when to persist.
 */
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.Queries;
using LanvaLix.Security;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Data.Composition.OfflineSupport;

public class UserProvider : IDataUserProvider
{
    private readonly IDataUserProvider _localUser;
    private readonly IDataUserProvider _webUser;
    private readonly IPermanentStore<SessionContainer> _sessionStore;
    private readonly IPermanentStore<UserContainer> _userStore;
    private readonly IFlow _flow;

    /// <summary>
    /// Both stores come from the factory once, here, and every later query reuses them.
    /// </summary>
    public UserProvider(IDataUserProvider localUser, IDataUserProvider webUser, IPermanentStoreFactory permanentStoreFactory, IFlow flow)
    {
        _localUser = localUser;
        _webUser = webUser;
        _flow = flow ?? throw new System.ArgumentNullException(nameof(flow));
        _sessionStore = permanentStoreFactory.CreateSessionStore();
        _userStore = permanentStoreFactory.CreateUserStore();
    }

    /// <summary>
    /// The fetch delegates take the token the flow hands them, while the store refresh receives the
    /// caller's token.
    /// </summary>
    public Task<SessionAccess> GetSessionDetails(CancellationToken cancellation = default) =>
        _flow.ProcessQuery(
            async cancel => await _localUser.GetSessionDetails(cancel).ConfigureAwait(false),
            async cancel => await _webUser.GetSessionDetails(cancel).ConfigureAwait(false),
            session => _sessionStore.Refresh(new SessionContainer(session.OnlineResult.Result), cancellation),
            cancellation);

    /// <summary>
    /// This follows the session pattern, saving the online user into the user store.
    /// </summary>
    public Task<User> GetUser(CancellationToken cancellation = default) =>
        _flow.ProcessQuery(
            async cancel => await _localUser.GetUser(cancel).ConfigureAwait(false),
            async cancel => await _webUser.GetUser(cancel).ConfigureAwait(false),
            user => _userStore.Refresh(new UserContainer(user.OnlineResult.Result), cancellation),
            cancellation);
}
