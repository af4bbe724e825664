/*
 * Reads config records for an array of keys, optionally limited by scopes, with each value typed
 * as the caller's T.
 */
namespace Pelberia.Api.Commands.Config
{
    using System.Threading;
    using System.Threading.Tasks;
    using LanvaLix;
    using LanvaLix.Config;

	public interface IConfigCommands
    {
        Task<Response<ConfigRecordValue<T>[]>> Get<T>(
            string[] keys, string[] scopes = null, CancellationToken cancellationToken = default);
    }
}
