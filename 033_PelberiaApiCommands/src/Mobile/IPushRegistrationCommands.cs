/*
 * Adds create, update and lookup by app and user to the read-only commands for PushRegistration.
 */
using System.Threading;
using System.Threading.Tasks;
using LanvaLix;
using System.Collections.Generic;
using LanvaLix.Mobile;

namespace Pelberia.Api.Commands.Mobile
{
    public interface IPushRegistrationCommands : IReadOnlyCommands<PushRegistration>
    {
        Task<Response> Update(PushRegistration item, CancellationToken cancellationToken = default);
        /// <summary>
        /// Create returns a string inside the Response, while Update returns a bare Response.
        /// </summary>
        Task<Response<string>> Create(PushRegistration item, CancellationToken cancellationToken = default);
        /// <summary>
        /// Returns a plain List, not a paged response.
        /// </summary>
        Task<List<PushRegistration>> Get(string appId, string userId, CancellationToken cancellationToken = default);
    }
}
