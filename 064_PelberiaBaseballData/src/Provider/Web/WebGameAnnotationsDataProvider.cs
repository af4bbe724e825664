/*
 * Serves baseball game annotations from the web client's sport annotation service, covering lookup
 * by game or id, create, update, delete and restore. Game lookups gather every page through
 * GetAll; the public path then passes the list to Unique with DeleteById as its callback.
 * DeleteByGame reads the same list without that pass and deletes every annotation id it finds. The
 * Local view throws InvalidOperationException.
 */
using Pelberia.Baseball.Data.Provider.Local;
using Pelberia.Client;
using Pelberia.Data.OfflineSupport;
using LanvaLix;
using LanvaLix.Annotation;

namespace Pelberia.Baseball.Data.Provider.Web;

internal sealed class WebGameAnnotationsDataProvider : WebDataProviderBase<BaseballTeamLoggerBaseballGameAnnotation>, IGameAnnotationDataProvider
{
    internal WebGameAnnotationsDataProvider(IPelberiaClient webClient, IdFactory idFactory)
        : base(webClient, idFactory)
    {
    }

    #region IAnnotationDataProvider Members

    IGameAnnotationDataProvider IGameAnnotationDataProvider.Local => throw new InvalidOperationException();
    /// <summary>
    /// Public lookups always request the Unique pass.
    /// </summary>
    public Task<IEnumerable<BaseballTeamLoggerBaseballGameAnnotation>> GetByGame(IEnumerable<string> gameIds, CancellationToken cancellation = default) => GetByGame(gameIds, true, cancellation);

    private async Task<IEnumerable<BaseballTeamLoggerBaseballGameAnnotation>> GetByGame(IEnumerable<string> gameIds, bool unique, CancellationToken cancellation = default)
    {
        if (gameIds.IsEmpty())
            return [];

        // GetAll drives paging, feeding each request its Skip offset.
        var annotations = await _webClient.GetAll(o => _webClient.Sport.Annotations.GetByParents<BaseballTeamLoggerBaseballGameAnnotation>(gameIds, o.Skip, null, cancellation));
        return unique ? await annotations.Unique(DeleteById) : annotations;
    }

    public override async Task<IEnumerable<BaseballTeamLoggerBaseballGameAnnotation>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default)
    {
        PagedResponse<SportAnnotation> response = new PagedResponse<SportAnnotation>(new(), 0);

        do
        {
            response = await _webClient.Sport.Annotations.Get(ids.Skip(response.Result.Count), cancellationToken: cancellation);
        }
        while (response.Result.Count != response.TotalRecords);

        // Cast is lazy, so a returned item that is not a BaseballTeamLoggerBaseballGameAnnotation
        // raises InvalidCastException only when the result is enumerated.
        return response.Result.Cast<BaseballTeamLoggerBaseballGameAnnotation>();
    }

    #endregion

    #region IDataProvider<BaseballTeamLoggerBaseballGameAnnotation> Members
    protected override Task<Response<IEnumerable<string>>> InsertCore(IEnumerable<BaseballTeamLoggerBaseballGameAnnotation> annotations) => _webClient.Sport.Annotations.Create(annotations);

    protected override Task<Response> UpdateCore(IEnumerable<BaseballTeamLoggerBaseballGameAnnotation> annotations) => _webClient.Sport.Annotations.Update(annotations);
    #endregion

    #region Methods
    public Task DeleteById(IEnumerable<string> annotationIds)
    {
        // An empty id list completes at once without a service call; Undelete follows the same
        // rule.
        return annotationIds.IsEmpty() ? Task.CompletedTask : _webClient.Sport.Annotations.Delete(annotationIds);
    }

    public async Task DeleteByGame(IEnumerable<string> gameIds, bool cleanChangesStore)
    {
        // Reads without the Unique pass, so every annotation returned for the games, duplicates
        // included, is deleted.
        var annotations = await GetByGame(gameIds, false);
        await DeleteById(annotations.Select(a => a.Id!));
    }

    public Task Undelete(IEnumerable<string> annotationIds)
    {
        return annotationIds.IsEmpty() ? Task.CompletedTask : _webClient.Sport.Annotations.Restore(annotationIds);
    }
    #endregion
}
