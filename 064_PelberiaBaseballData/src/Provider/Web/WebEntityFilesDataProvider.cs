/*
 * Reads and writes entity files, pitch-chart upload jobs and player-note annotations through the
 * web client's asset and operations services. Lookups by id keep requesting until a response's
 * result count matches its reported total, while lookups by game send one request per game at once
 * and merge the results. Inserts and updates are supplied to WebDataProviderBase through the
 * InsertCore and UpdateCore overrides. The Local view and the deletes by game or session throw
 * InvalidOperationException when reached through the interface.
 */
using Pelberia.Baseball.Data.Provider.Local;
using Pelberia.Client;
using Pelberia.Data.OfflineSupport;
using LanvaLix;
using LanvaLix.Annotation;
using LanvaLix.Assets;
using LanvaLix.Operations;

namespace Pelberia.Baseball.Data.Provider.Web;

internal class WebEntityFilesDataProvider : WebDataProviderBase<EntityFile>, IEntityFileDataProvider
{
    internal WebEntityFilesDataProvider(IPelberiaClient webClient, IdFactory idFactory) : base(webClient, idFactory)
    {
    }

    #region IDataProvider<EntityFile> Members

    IEntityFileDataProvider IEntityFileDataProvider.Local => throw new InvalidOperationException();

    public override async Task<IEnumerable<EntityFile>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default)
    {
        // Seed response with zero results and zero total, so the first request skips no ids.
        PagedResponse<EntityFile> response = new PagedResponse<EntityFile>(new(), 0);

        do
        {
            // Each request skips as many ids as the previous response returned; the loop stops
            // once a response's count equals its TotalRecords.
            response = await _webClient.Asset.EntityFiles.Get(ids.Skip(response.Result.Count), cancellationToken: cancellation);
        }
        while (response.Result.Count != response.TotalRecords);

        return response.Result;
    }

    public async Task<IEnumerable<EntityFile>> GetByGame(IEnumerable<string> gameIds, CancellationToken cancellation = default)
    {
        // An empty game list returns an empty sequence without calling the service.
        if (gameIds.IsEmpty())
            return [];

        // ToArray starts every per-game request immediately, so they run concurrently rather than
        // one after another.
        var tasks = gameIds.Select(gameId => _webClient.Asset.EntityFiles.GetByEntityAndType(gameId, EntityType.Game, cancellation)).ToArray();
        await Task.WhenAll(tasks);

        // Results are flattened in the order of gameIds, since the task array keeps that order.
        return tasks.SelectMany(task => task.Result.Result);
    }

    /// <summary>
    /// The pitch data files uploaded for the game (home, away and full).
    /// </summary>
    public Task<IEnumerable<UploadJobFile>> GetPitchCharts(string gameId, CancellationToken cancellation = default) =>
        _webClient.Operations.UploadJobs.SearchByGameAndUploadFileTypes(
            gameId,
            [UploadFileType.PitchChartHome, UploadFileType.PitchChartAway, UploadFileType.PitchChartFull],
            cancellation);

    protected override Task<Response<IEnumerable<string>>> InsertCore(IEnumerable<EntityFile> files) =>
        _webClient.Asset.EntityFiles.Create(files);

    protected override Task<Response> UpdateCore(IEnumerable<EntityFile> files) =>
        _webClient.Asset.EntityFiles.Update(files);

    #endregion

    #region IEntityFileDataProvider Members

    Task IEntityFileDataProvider.DeleteByGame(IEnumerable<string> gameIds, bool cleanChangeStore) => throw new InvalidOperationException();
    Task IEntityFileDataProvider.DeleteBySession(IEnumerable<string> sessionIds, bool cleanChangeStore) => throw new InvalidOperationException();

    #endregion

    #region Player Notes Methods

    public async Task<IEnumerable<PlayerNotesAnnotation>> LoadPlayerNotes(IEnumerable<string> playerIds,
        CancellationToken cancellation = default)
    {
        // The ids are materialised once so the service receives a fixed list.
        var playerIdList = playerIds.ToList();
        var allNotes = new List<PlayerNotesAnnotation>();

        // Get player notes for the players
        var response = await _webClient.Operations.OperationsAnnotations.GetByParents<PlayerNotesAnnotation>(playerIdList, null, null, cancellation);

        // Only the single response is read; no further pages are requested here.
        foreach (PlayerNotesAnnotation note in response.Result)
        {
            allNotes.Add(note);
        }

        return allNotes;
    }

    public async Task SavePlayerNotes(PlayerNotesAnnotation playerNotes)
    {
        // A null or empty Id marks notes not yet stored, so they are created instead of updated.
        if (string.IsNullOrEmpty(playerNotes.Id))
        {
            // Create new annotation
            var createResponse = await _webClient.Operations.OperationsAnnotations.Create(playerNotes);
            // The new id is written back onto the caller's object, so saving it again takes the
            // update branch.
            playerNotes.Id = createResponse.Result;
        }
        else
        {
            // Update existing annotation
            var updateResponse = await _webClient.Operations.OperationsAnnotations.Update(playerNotes);
        }
    }

    #endregion
}
