/*
 * Provides games as a DynamicData change stream keyed by long game id, filled by LoadSacsGames and
 * emptied by Clear. It also offers direct queries for single games, arenas, schedulable seasons,
 * game assets and uncached game lists, and every async call accepts a cancellation token.
 */
using Pelberia.Asset.ExternalAssetService.Models.Bralavan.V1;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Content;
using Pelberia.Editor.Model.Enums;
using DynamicData;

namespace Pelberia.Editor.ViewModel.Services.Sacs;

public interface ISacsRepository
{
    IObservable<IChangeSet<SacsGameViewModel, long>> Connect();

    void Clear();

    Task LoadSacsGames(GameOccurrence gameOccurrence, CompetitionType competitionType, string filter = null,
        CancellationToken cancellationToken = default);

    Task<SacsGameViewModel> RefreshGame(long gameId, CancellationToken cancellationToken = default);

    /// <summary>
    /// The inactive filter is a nullable bool that defaults to false.
    /// </summary>
    Task<List<Arena>> GetArenas(bool? inactive = false, CancellationToken cancellationToken = default);

    Task<List<CanScheduleSeason>> GetCanScheduleSeasonForArena(long arenaId, CancellationToken cancellationToken = default);

    /// <summary>
    /// Allows on demand bypass to load things related to sacs, when cached data is not wanted or required as of now.
    /// </summary>
    Task<IEnumerable<SacsGameViewModel>> GetSacsGames(GameOccurrence gameOccurrence, CompetitionType competitionType,
        string filter = null, CancellationToken cancellationToken = default);

    Task<GameAsset> GetGameAsset(long gameId, CancellationToken cancellationToken = default);
}
