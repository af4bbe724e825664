/*
 * Declares player resolution for any Player subtype, returning a resolution container.
 */
using LanvaLix;
using LanvaLix.Scraped.Resolvers;
using LanvaLix.Sport;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Api.Commands.Operations;

public interface IPlayerResolveCommands<T> : ICommandsBase<T> where T: Player
{
    /// <summary>
    /// Takes a player object of type T, not an id, and returns a ResolutionContainer of T.
    /// </summary>
    Task<Response<ResolutionContainer<T>>> ResolvePlayerAsync(T player, CancellationToken cancellationToken = default);
}
