/*
 * Defines event commands over BaseballEntity, addressed by game id and Source. It offers a paged
 * read per game, an update of a whole game that returns a string-to-long dictionary, and
 * validation of a batch of entities.
 */
using LanvaLix;
using LanvaLix.Baseball;

namespace Pelberia.Api.Commands.Baseball;


public interface IBaseballEventsCommands
{
	public Task<PagedResponse<BaseballEntity>> GetByGame(string gameId, Source source, bool? onlyAtbats = null, int? skip = null, int? take = null, CancellationToken cancellationToken = default);

	public Task<Response<IDictionary<string, long>>> Update(string gameId, Source source, bool isInternal, CancellationToken cancellationToken = default);
    
	public Task<Response> Validate(IEnumerable<BaseballEntity> items, CancellationToken cancellationToken = default);
}
