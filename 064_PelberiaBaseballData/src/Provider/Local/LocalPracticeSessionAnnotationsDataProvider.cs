/*
 * Serves practice session annotations from the offline store, building on the generic child-data
 * provider whose _store field it queries. Lookups by session or by annotation id run a predicate
 * query on that store, and an empty id list returns an empty sequence without touching the store.
 * Deletions are handed to the base class's DeleteById and DeleteByParent, and the Local property
 * hands back this same instance.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Pelberia.Data.OfflineSupport;

using LanvaLix.Annotation;

namespace Pelberia.Baseball.Data.Provider.Local
{
    using BaseProvider = LocalAggRootChildDataProvider<PracticeSessionAnnotation>;

    internal sealed class LocalPracticeSessionAnnotationsDataProvider
        : BaseProvider, IPracticeSessionAnnotationDataProvider
    {
        internal LocalPracticeSessionAnnotationsDataProvider(
            IPermanentStore<PracticeSessionAnnotation> store,
            IChangesStore<PracticeSessionAnnotation> changeStore,
            IdFactory idFactory)
            : base(store, changeStore, idFactory)
        {
        }

        IPracticeSessionAnnotationDataProvider IPracticeSessionAnnotationDataProvider.Local => this;

        public async Task<IEnumerable<PracticeSessionAnnotation>> GetBySession(
            IEnumerable<string> sessionIds, CancellationToken cancellation = default)
        {
            // An empty list returns here, so no store query runs and Unique is not reached.
            if (sessionIds.IsEmpty())
            {
                return Enumerable.Empty<PracticeSessionAnnotation>();
            }
            // The session ids are compared against each annotation's Document.Id field.
            IEnumerable<PracticeSessionAnnotation>? result =
                await _store.QueryAsync(a => sessionIds.Contains(a.Document.Id), cancellation);

            // The result goes through Unique with DeleteById as its callback, and that call is
            // awaited before the query result is returned.
            await result
                .Unique(DeleteById)
                .ConfigureAwait(false);
            return result;
        }

        public Task<IEnumerable<PracticeSessionAnnotation>> GetById(
            IEnumerable<string> ids, CancellationToken cancellation = default)
        {
            return ids.IsEmpty() ? Task.FromResult(Enumerable.Empty<PracticeSessionAnnotation>()) : _store.QueryAsync(a => ids.Contains(a.Id), cancellation);
        }

        public Task Delete(IEnumerable<PracticeSessionAnnotation> annotations)
            => DeleteById(annotations.Select(a => a.Id));

        public Task DeleteBySession(IEnumerable<string> sessionIds, bool cleanChangesStore)
        {
            // The loader reuses GetBySession and the predicate repeats its Document.Id match, so
            // both pick out the same annotations.
            return DeleteByParent(
                sessionIds, cleanChangesStore,
                () => GetBySession(sessionIds), a => sessionIds.Contains(a.Document.Id));
        }
    }
}
