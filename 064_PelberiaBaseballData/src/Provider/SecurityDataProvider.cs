/*
 * Routes security calls through the offline-supporting base. Team users and the fingerprint go
 * only to the web provider. The current user can be read from either side and copied locally on
 * request, while saving it touches only the local provider.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Security;

namespace Pelberia.Baseball.Data.Provider;

internal sealed class SecurityDataProvider(
    IOfflineSupportDataProviderContext context,
    ISecurityDataProvider webProvider,
    ISecurityDataProvider localProvider)
    : OfflineSupportDataProviderBase<ISecurityDataProvider>(context, webProvider, localProvider), ISecurityDataProvider
{
    /// <summary>
    /// Exposes the web provider as ISecurityWebDataProvider by casting the Web of the base.
    /// </summary>
    ISecurityWebDataProvider ISecurityDataProvider.Web => (ISecurityWebDataProvider)Web;

    public Task<IEnumerable<UserRef>> GetTeamUsers(
        UserStatus userStatus,
        CancellationToken cancellation = default)
    {
        return QueryOnlineOnly(() => Web.GetTeamUsers(userStatus, cancellation), cancellation);
    }

    public Task SendFingerprint()
    {
        return ExecuteOnlineOnly(() => Web.SendFingerprint());
    }

    public Task<User> GetMeUser(bool syncToOffline = false, CancellationToken cancellation = default)
    {
        return Query(_ => _.GetMeUser(syncToOffline, cancellation),
            () => true,
            webUser => syncToOffline? Local.SaveMeUser(webUser) : Task.CompletedTask,
            cancellation);
    }

    public Task SaveMeUser(User user)
    {
        return ExecuteOfflineOnly(() => Local.SaveMeUser(user));
    }
}
