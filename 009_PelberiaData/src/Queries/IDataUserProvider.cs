/*
 * Reads session access details and the user without any identifier argument, so both come from the
 * implementation's own context.
 */
using LanvaLix.Security;

namespace Pelberia.Data.Queries;

public interface IDataUserProvider
{
    Task<SessionAccess> GetSessionDetails(CancellationToken cancellation = default);
    Task<User> GetUser(CancellationToken cancellation = default);
}
