using System.Linq.Expressions;

using Pelberia.Api.Commands.Editor;
using Pelberia.Asset.ExternalAssetService.Models.Bralavan.V1;
using Pelberia.Data.Commands;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.Queries;
using LanvaLix;
using LanvaLix.Editor;

namespace Pelberia.Data.Local.Queries;

public class LocalExternalAssetProvider : IDataExternalAssetProvider
{
    /// <summary>
    /// These methods are not async, so the exception is thrown when the method is called, before
    /// any task is returned. A caller that stores the task to await later gets the error at the
    /// call instead.
    /// </summary>
    public Task<List<Arena>> GetArenas(GetArenasRequest request, CancellationToken cancellation = default)
    {
        throw new NotImplementedException("No offline support for this query");
    }

    public Task<List<Game>> GetGames(GetGamesRequest request, CancellationToken cancellation = default)
    {
        throw new NotImplementedException("No offline support for this query");
    }

    public Task<GameDetail> GetGame(long gameId, CancellationToken cancellation = default)
    {
        throw new NotImplementedException("No offline support for this query");
    }

    public Task<List<CanScheduleSeason>> GetCanScheduleSeason(GetCanScheduleSeasonRequest request,
        CancellationToken cancellation = default)
    {
        throw new NotImplementedException("No offline support for this query");
    }

    public Task<GameAsset> GetGameAsset(long gameId, CancellationToken cancellation = default)
    {
        throw new NotImplementedException("No offline support for this query");
    }
}
