/*
 * Defines the event asset lookups per Source: the full assets of one game, the asset ids of one
 * game, or the asset ids of many games, where asLogged defaults to false.
 */
using LanvaLix;
using LanvaLix.Sport;

namespace Pelberia.Api.Commands.Baseball;

public interface IEventAssetsCommands
{
	Task<List<EventAsset>> GetAssets(string gameId, Source source, CancellationToken cancellationToken = default);

	Task<List<string>> GetAssetIds(string gameId, Source source, CancellationToken cancellationToken = default);

	Task<List<string>> GetAssetIds(IEnumerable<string> gameIds, Source source, bool asLogged = false, CancellationToken cancellationToken = default);
}
