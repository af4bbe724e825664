/*
 * Adds to the read-write translation commands a paged lookup by application id.
 */
using LanvaLix;
using LanvaLix.Baseball;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Api.Commands.Baseball
{
    using ApplicationId = LanvaLix.Baseball.ApplicationId;
    /// <summary>
    /// The alias binds ApplicationId to the Baseball type, since LanvaLix.Config declares a type
    /// with the same name.
    /// </summary>
    public interface ITranslationCommands : IReadWriteCommands<Translation>
    {
        Task<PagedResponse<Translation>> GetByAppId(ApplicationId appId, int? skip = null, int? take = null,
            CancellationToken cancellationToken = default);
    }
}
