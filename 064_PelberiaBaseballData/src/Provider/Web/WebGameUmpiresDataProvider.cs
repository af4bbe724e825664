/*
 * Reads, creates, updates and deletes baseball game umpire records through the web client's
 * Baseball.GameUmpires endpoints. Lookups by game send one request per game id and run them
 * concurrently, while lookups and deletes by id return early when given an empty sequence.
 * DeleteByGame combines the two: it reads the umpires of the given games, then deletes them by
 * their ids. Creates and updates go through the base class via the InsertCore and UpdateCore
 * overrides.
 */
using LanvaLix;
using LanvaLix.Sport;
namespace Pelberia.Baseball.Data.Provider.Web;

sealed internal class WebGameUmpiresDataProvider : WebDataProviderBase<BaseballGameUmpire>,IGameUmpireDataProvider
{
    internal WebGameUmpiresDataProvider(Pelberia.Client.ISynergyClient webClient,Pelberia.Data.OfflineSupport.IdFactory idFactory) : base(webClient, idFactory)
    {
    }

    /// <summary>
    /// This web-backed provider has no local counterpart, so reading Local always throws
    /// InvalidOperationException.
    /// </summary>
    IGameUmpireDataProvider IGameUmpireDataProvider.Local => throw new InvalidOperationException();

    public async Task<IEnumerable<LanvaLix.Sport.BaseballGameUmpire>> GetByGame(IEnumerable<string> gameIds, CancellationToken cancellation = default)
    {
        if (gameIds.IsEmpty()) return [];

        // ToArray starts every request at once and fixes the task list, so WhenAll, the check loop
        // and SelectMany all use the same tasks and never query again.
        var tasks = gameIds.Select(gameId => _webClient.Baseball.GameUmpires.GetByGame(gameId, null, null, cancellation))
            .ToArray();
        await Task.WhenAll(tasks);
        // Responses are checked only after all have finished, and in the order of gameIds; the
        // first failure throws, so no partial list is returned.
        foreach (var task in tasks) task.Result.ThrowIfFailed();

        // Umpires are concatenated game by game, following the order of gameIds.
        return tasks.SelectMany(task => task.Result.Result);
    }

    public override async Task<IEnumerable<BaseballGameUmpire>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default)
    {
        if (ids.IsEmpty()) return [];
        var response = await _webClient.Baseball.GameUmpires.Get(ids, cancellationToken: cancellation);
        response.ThrowIfFailed();

        return response.Result;
    }
    protected override Task<Response<IEnumerable<string>>> InsertCore(IEnumerable<BaseballGameUmpire> umpires) => _webClient.Baseball.GameUmpires.Create(umpires);

    protected override Task<Response> UpdateCore(IEnumerable<BaseballGameUmpire> umpires) => _webClient.Baseball.GameUmpires.Update(umpires);

    public Task DeleteById(IEnumerable<string> gameUmpireIds)
    {
        if(gameUmpireIds.IsEmpty()) return Task.CompletedTask;
        return _webClient.Baseball.GameUmpires.Delete(gameUmpireIds);
    }

    public async Task DeleteByGame(IEnumerable<string> gameIds, bool cleanChangeStore)
    {
        // This takes a read per game and then a single delete; if the games have no umpires,
        // DeleteById gets an empty sequence and never calls the client.
        var umpires = await GetByGame(gameIds);
        await DeleteById(umpires.Select(u => u.Id));
    }


}
