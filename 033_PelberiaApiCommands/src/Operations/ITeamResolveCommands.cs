/*
 * Declares team resolution for any Team subtype, in the same form as the player resolution
 * interface.
 */
using LanvaLix;
using LanvaLix.Scraped.Resolvers;
using LanvaLix.Sport;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Api.Commands.Operations;

public interface ITeamResolveCommands<T> : ICommandsBase<T> where T : Team
{
    /// <summary>
    /// Takes the team object, not an id, and returns a ResolutionContainer of T.
    /// </summary>
    Task<Response<ResolutionContainer<T>>> ResolveTeamAsync(T team, CancellationToken cancellationToken = default);
}
