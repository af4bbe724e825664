using Pelberia.Api.Commands;
using Pelberia.Client;
using Pelberia.Data.OfflineSupport;
using LanvaLix;
using LanvaLix.Annotation;

namespace Pelberia.Baseball.Data.Provider.Web
{
    internal sealed class WebPracticeSessionAnnotationsDataProvider : WebDataProviderBase<PracticeSessionAnnotation>,IPracticeSessionAnnotationDataProvider
    {
      
        internal WebPracticeSessionAnnotationsDataProvider(ISynergyClient webClient, IdFactory idFactory) : base(webClient, idFactory)
        {
        }
       
        #region Getters

        /// <summary>
        /// This provider has no local copy, so asking for Local always throws.
        /// </summary>
        IPracticeSessionAnnotationDataProvider IPracticeSessionAnnotationDataProvider.Local => throw new InvalidOperationException();

     
      
        /// <inheritdoc/>
        public Task<IEnumerable<PracticeSessionAnnotation>> GetBySession(IEnumerable<string> sessionIds, CancellationToken cancellation = default) => GetBySession(sessionIds, true, cancellation);
        private async Task<IEnumerable<PracticeSessionAnnotation>> GetBySession(IEnumerable<string> sessionIds, bool unique, CancellationToken cancellation = default)
        {
            // An empty session list returns an empty result without contacting the service.
            if (sessionIds.IsEmpty()) return [];

            // GetAll pages through the results, and each request starts at the offset given by
            // l.Skip until all annotations for the sessions are read.
            var annotations = await _webClient.GetAll((l) => _webClient.Baseball.Annotations.GetByParents<PracticeSessionAnnotation>(sessionIds, skip: l.Skip, cancellationToken: cancellation), null);

            // Deduplication receives DeleteById, so extra copies it finds can be removed from the
            // service, not just dropped from the returned set.
            return unique ? (await annotations.Unique(DeleteById)) : annotations;
        }

        /// <inheritdoc/>
        public override async Task<IEnumerable<PracticeSessionAnnotation>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default)
        {
            var response = await _webClient.Baseball.Annotations.Get<PracticeSessionAnnotation>(ids, cancellationToken: cancellation);
            return response.Content;
        }

        #endregion

        #region Setters

        protected override Task<Response<IEnumerable<string>>> InsertCore(IEnumerable<PracticeSessionAnnotation> annotations) => _webClient.Baseball.Annotations.Create(annotations);
        protected override Task<Response> UpdateCore(IEnumerable<PracticeSessionAnnotation> annotations) => _webClient.Baseball.Annotations.Update(annotations);
        public Task DeleteById(IEnumerable<string> annotationIds)
        {
            // An empty id list completes at once without sending a delete request.
            if (annotationIds.IsEmpty()) return Task.CompletedTask;
            return _webClient.Baseball.Annotations.Delete(annotationIds);
        }
        public async Task DeleteBySession(IEnumerable<string> sessionIds, bool cleanChangesStore)
        {
            // Passes false so duplicates are fetched too and deleted along with every other
            // annotation of the sessions, rather than being handled separately by the
            // deduplication step.
            var annotations = await GetBySession(sessionIds, false);
            await DeleteById(annotations.Select(a=>a.Id));
        }


        /// <inheritdoc/>
        public Task Undelete(IEnumerable<string> annotationIds)
        {
            // An empty id list completes at once without sending a restore request.
            if (annotationIds.IsEmpty()) return Task.CompletedTask;
            return _webClient.Baseball.Annotations.Restore(annotationIds);
        }
        #endregion
    }
}
