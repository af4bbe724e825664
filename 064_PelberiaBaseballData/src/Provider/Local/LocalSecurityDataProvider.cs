/*
 * Keeps one user record in a user store under a fixed key and reads it back for the current user
 * context. GetMeUser gives the stored record the context's user id. SaveMeUser stores a copy under
 * the fixed key. Team users come back empty, SendFingerprint completes at once, and the Web view
 * throws InvalidOperationException.
 */
using Pelberia.Data;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Security;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IUserContext = Pelberia.Baseball.Data.Offline.IUserContext;

namespace Pelberia.Baseball.Data.Provider.Local
{
    internal sealed class LocalSecurityDataProvider : ILocalDataProvider, ISecurityDataProvider
    {
        private readonly IUserContext _userContext;
        private readonly IPermanentStore<User> _userStore;
        /// <summary>
        /// The single fixed key under which the user record is both stored and looked up. It is
        /// also written into the stored copy's Id.
        /// </summary>
        private static string UserKey = "UserKey";

        internal LocalSecurityDataProvider(IUserContext userContext, IPermanentStore<User> store)
        {
            _userContext = userContext;
            _userStore = store;
        }

        ISecurityDataProvider ISecurityDataProvider.Local => this;
        ISecurityWebDataProvider ISecurityDataProvider.Web => throw new System.InvalidOperationException();

        public Task<IEnumerable<UserRef>> GetTeamUsers(UserStatus userStatus, CancellationToken cancellation = default) => Task.FromResult(Enumerable.Empty<UserRef>());

        public Task SendFingerprint() => Task.CompletedTask;

        public async Task<User> GetMeUser(bool syncToOffline = false, CancellationToken cancellation = default)
        {
            // Without a current user nothing is read from the store.
            if (_userContext.Current == null) return null;

            var result = await _userStore.GetAsync<string>(UserKey, cancellation);
            if (result != null)
            {
                // The stored record carries the fixed key as its Id, so the current context's user
                // id replaces it before return.
                result.Id = _userContext.Current.UserId;
            }

            return result;
        }

        public Task SaveMeUser(User user)
        {
            // A copy is stored with the fixed key as its id, so the caller's user keeps its own id.
            var stored = Newtonsoft.Json.JsonConvert.DeserializeObject<User>(Newtonsoft.Json.JsonConvert.SerializeObject(user));
            stored.Id = UserKey;
            // Refresh runs on the thread pool, and the returned task completes when it finishes.
            return Task.Run(() => _userStore.Refresh(stored));
        }
    }
}
