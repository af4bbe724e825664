/*
 * Holds Sacs game view models in a DynamicData cache keyed by GameId, which subscribers observe
 * through Connect. LoadSacsGames disposes and clears the cached games, then reads up to three
 * pages from the external asset service, filters each page by stop time and adds the result.
 * RefreshGame and GetGameAsset do not re-add games; they write a new Status onto the view model
 * already in the cache. Arenas and schedulable seasons are passed through from the data provider
 * and are not cached. The scheduler provider is held only to hand to each new view model.
 */
using DynamicData;
using Pelberia.Asset.ExternalAssetService.Models.Bralavan.V1;
using Pelberia.Client;
using Pelberia.Data;
using Pelberia.Data.Queries;
using Pelberia.Editor.Model.Enums;
using Pelberia.Editor.Services;
using Pelberia.Editor.ViewModel.Services.Sacs;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Content;

namespace Pelberia.Editor.ViewModel.Services.Sacs
{
    public class SacsRepository : ServiceBase, ISacsRepository
    {
        private readonly IDataProvider _dataProvider;
        private readonly ISchedulerProvider _schedulerProvider;

        /// <summary>
        /// Keyed by GameId, so AddOrUpdate replaces a view model with the same id instead of adding
        /// a second one.
        /// </summary>
        private readonly SourceCache<SacsGameViewModel, long> _sacsGames = new(o => o.GameId);

        public SacsRepository(
            IDataProvider dataProvider,
            ISchedulerProvider schedulerProvider)
        {
            _dataProvider = dataProvider ?? throw new ArgumentNullException(nameof(dataProvider));
            _schedulerProvider = schedulerProvider ?? throw new ArgumentNullException(nameof(schedulerProvider));
        }

        public IObservable<IChangeSet<SacsGameViewModel, long>> Connect()
        {
            return _sacsGames.Connect();
        }

        public void Clear()
        {
            // Each cached view model is disposed before the cache is emptied, so subscribers
            // holding removed items must not use them afterwards.
            foreach (var item in _sacsGames.Items)
                item.Dispose();

            _sacsGames.Clear();
        }

        public async Task LoadSacsGames(
            GameOccurrence gameOccurrence,
            CompetitionType competitionType,
            string? filter = null,
            CancellationToken cancellationToken = default)
        {
            // The cache is cleared before the fetch, so subscribers see an empty set while
            // loading, and a cancelled or throwing fetch leaves it empty.
            Clear();
            var sacsGames = await GetSacsGames(gameOccurrence, competitionType, filter, cancellationToken);
            // Results of a load cancelled while the fetch was running are dropped instead of being
            // added.
            if (cancellationToken.IsCancellationRequested)
                return;

            _sacsGames.AddOrUpdate(sacsGames);
        }

        public async Task<SacsGameViewModel?> RefreshGame(long gameId, CancellationToken cancellationToken)
        {
            // The Status may already have been written to the cached item when cancellation is
            // detected, so a null result does not mean the item is unchanged.
            var editedOldItem = await GetSacsGameStatus(gameId, cancellationToken);
            if (cancellationToken.IsCancellationRequested)
                return null;

            return editedOldItem;
        }

        private async Task<SacsGameViewModel?> GetSacsGameStatus(long gameId, CancellationToken cancellationToken)
        {
            // Only games already in the cache are refreshed; an unknown id returns null before any
            // service call.
            var oldItem = _sacsGames.Items.FirstOrDefault(s => s.GameId == gameId);
            if (oldItem == null)
                return null;

            var game = await _dataProvider.ExternalAsset.GetGame(gameId, cancellationToken);
            if (game == null)
                return null;

            // The existing view model is changed in place rather than passed to AddOrUpdate, so
            // the cache itself emits no change for it.
            oldItem.Status = game.Status.ToSacsGameStatus();
            return oldItem;
        }

        public async Task<IEnumerable<SacsGameViewModel>> GetSacsGames(
            GameOccurrence gameOccurrence,
            CompetitionType competitionType,
            string? filter = null,
            CancellationToken cancellationToken = default)
        {
            var result = new List<SacsGameViewModel>();
            // The time is captured once, so the date window and the stop-time filter on every page
            // use the same instant.
            var now = DateTime.UtcNow;

            // Upcoming and live games are asked for from six hours back: at 18:00 UTC the request
            // starts at 12:00 UTC.
            var dateTimeUtc = now.AddHours(-6);

            // UpcomingLive sorts ascending with only a lower bound, Recent sorts descending with
            // only an upper bound at now; any other value throws before a request is sent.
            var criteria = gameOccurrence switch
            {
                GameOccurrence.UpcomingLive => (Criteria: "startRecording:asc", From: (DateTime?)dateTimeUtc, Until: null),
                GameOccurrence.Recent => (Criteria: "startRecording:desc", From: null as DateTime?, Until: (DateTime?)now),
                _ => throw new ArgumentOutOfRangeException($"Unhandled {gameOccurrence}")
            };

            // Pages are read with Skip 0, 200 and 400, so at most 600 games come back; a null or
            // empty page ends the loop early.
            for (var i = 0; i < 3; i++)
            {
                var response = await _dataProvider.ExternalAsset.GetGames(new GetGamesRequest
                {
                    Skip = i * 200,
                    Take = 200,
                    Search = filter,
                    Sort = criteria.Criteria,
                    CompetitionType = competitionType == CompetitionType.Unknown ? null : competitionType,
                    From = criteria.From,
                    Until = criteria.Until,
                }, cancellationToken);

                if (response == null || !response.Any())
                    break;

                // Cancellation after any page discards the games gathered from earlier pages as
                // well.
                if (cancellationToken.IsCancellationRequested)
                    return Enumerable.Empty<SacsGameViewModel>();

                // Example at 18:00 UTC: a game stopping at 20:00 is kept as UpcomingLive and left
                // out of Recent, and one that stopped at 17:00 goes the other way.
                var filteredGames = gameOccurrence switch
                {
                    GameOccurrence.UpcomingLive => response.Where(g => g.StopRecording.ToUniversalTime() >= now), // Sacs is filtering on Start
                    GameOccurrence.Recent => response.Where(g => g.StopRecording.ToUniversalTime() < now), // Sacs is filtering on Start
                    _ => throw new ArgumentOutOfRangeException($"Unhandled {gameOccurrence}")
                };

                // Each view model gets a fresh DateTime.UtcNow rather than the captured now.
                result.AddRange(filteredGames.Select(o => new SacsGameViewModel(o, DateTime.UtcNow, _schedulerProvider)));
            }

            return result;
        }

        public async Task<List<Arena>> GetArenas(bool? inactive = false, CancellationToken cancellationToken = default)
        {
            var req = new GetArenasRequest()
            {
                Inactive = inactive,
            };

            var arenasData = await _dataProvider.ExternalAsset.GetArenas(req, cancellationToken);
            return arenasData;
        }

        public async Task<List<CanScheduleSeason>> GetCanScheduleSeasonForArena(long arenaId, CancellationToken cancellationToken = default)
        {
            var req = new GetCanScheduleSeasonRequest()
            {
                ArenaId = arenaId,
            };
            var canScheduleSeasonData = await _dataProvider.ExternalAsset.GetCanScheduleSeason(req, cancellationToken);
            return canScheduleSeasonData;
        }

        public async Task<GameAsset> GetGameAsset(long gameId, CancellationToken cancellationToken = default)
        {
            var asset = await _dataProvider.ExternalAsset.GetGameAsset(gameId, cancellationToken);
            // The asset is read before the status refresh, and the refresh result is ignored;
            // games not in the cache are left alone.
            await RefreshGame(gameId, cancellationToken);

            return asset;
        }
    }
}
