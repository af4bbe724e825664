/*
 * Declares session operations: two asynchronous Set overloads taking credentials or a profile plus
 * a profile configuration, an Update taking SessionAccess, and Clear.
 */
using Pelberia.Client.Security.Store;
using Pelberia.Client.Security;
using Pelberia.Data;
using LanvaLix.Security;

namespace Pelberia.Editor.Services.Security
{
    public interface ISessionManager
    {
        Task Set(IUserCredentials userCredentials,
                 IUserProfileConfiguration config);

        Task Set(IUserProfile user,
                 IUserProfileConfiguration config);

        void Update(SessionAccess session);

        void Clear();
    }
}
