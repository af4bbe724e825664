/*
 * Declares security data access for reading team users by status, sending a fingerprint, and
 * reading or saving the current user. Local returns the same interface, while Web exposes a
 * narrower one with only GetMeUser.
 */
using LanvaLix.Security;

namespace Pelberia.Baseball.Data.Provider;

public interface ISecurityDataProvider
{
    ISecurityDataProvider Local { get; }

    ISecurityWebDataProvider Web { get; }

    Task<IEnumerable<UserRef>> GetTeamUsers(UserStatus userStatus, CancellationToken cancellation = default);
    
    Task SendFingerprint();

    Task<User> GetMeUser(Boolean syncToOffline = false, CancellationToken cancellation = default);

    Task SaveMeUser(User user);
}

public interface ISecurityWebDataProvider
{
    Task<User> GetMeUser(CancellationToken cancellation= default);
}
