/*
 * Serves practice-session annotations by pairing a web provider with a local provider through a
 * shared base class, which routes each query and change. Session queries give the base Query three
 * things: the call to run on a provider, a check of whether every requested session is synced
 * offline, and a callback that writes web results into the permanent store.
 */
using Pelberia.Baseball.Data;
using Pelberia.Baseball.Model;
using System.Collections.Generic;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Annotation;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Baseball.Data.Provider
{
    internal sealed class PracticeSessionAnnotationsDataProvider : AggRootChildDataProviderBase<PracticeSessionAnnotation, IPracticeSessionAnnotationDataProvider>, IPracticeSessionAnnotationDataProvider
    {
        private readonly IPermanentStore<PracticeSessionAnnotation> _store;

        internal PracticeSessionAnnotationsDataProvider(
            IOfflineSupportDataProviderContext context,
            IPracticeSessionAnnotationDataProvider webProvider,
            IPracticeSessionAnnotationDataProvider localProvider,
            IPermanentStore<PracticeSessionAnnotation> store,
            IChangesStore<PracticeSessionAnnotation> changesStore)
            : base(context, webProvider, localProvider, changesStore)
        {
            _store = store;
        }

        /// <summary>
        /// An annotation's parent is the practice session named by its Document Id, and
        /// DeleteBySession groups deletions by this key.
        /// </summary>
        protected override (string, AggregateRootType) GetParentId(PracticeSessionAnnotation child)
            => (child.Document.Id, AggregateRootType.PracticeSession);

        public Task<IEnumerable<PracticeSessionAnnotation>> GetBySession(
            IEnumerable<string> sessionIds,
            CancellationToken cancellation = default)
        {
            return Query(
                p => p.GetBySession(sessionIds, cancellation),
                () => _context.AllSessionsSyncedToOffline(sessionIds),
                webAnnotations => _store.RefreshAsync(
                    webAnnotations
                        .Where(a => !string.IsNullOrEmpty(a.Document.Id))
                        .GroupBy(a => a.Document.Id)
                        .Where(g => _context.ShoudSyncToOffline(g.Key, AggregateRootType.PracticeSession))
                        .SelectMany(g => g)),
                cancellation);
        }

        public Task<IEnumerable<PracticeSessionAnnotation>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default)
        {
            // The offline check is always false and there is no refresh callback, so results
            // fetched by id are never written to the permanent store.
            return Query(p => p.GetById(ids, cancellation), () => false, null, cancellation);
        }

        public Task Insert(IEnumerable<PracticeSessionAnnotation> annotations) => Insert(annotations, Web.Insert, Local.Insert);

        public Task Update(IEnumerable<PracticeSessionAnnotation> annotations) => Update(annotations, Web.Update, Local.Update);

        Task IPracticeSessionAnnotationDataProvider.DeleteById(IEnumerable<string> annotationIds) => Execute(p => p.DeleteById(annotationIds));

        public async Task DeleteBySession(IEnumerable<string> sessionIds, bool cleanChangesStore)
        {
            // When true, the call goes to the providers unchanged; otherwise the annotations are
            // loaded first and their ids are grouped by parent key for the base Delete.
            if (cleanChangesStore)
            {
                await Execute(p => p.DeleteBySession(sessionIds, cleanChangesStore));
            }
            else
            {
                var annotations = await GetBySession(sessionIds);

                await Delete(
                    annotations
                        .GroupBy(GetParentId)
                        .ToDictionary(g => g.Key, g => g.Select(a => a.Id)),
                    Web.DeleteById,
                    Local.DeleteById);
            }
        }

        /// <summary>
        /// Undelete goes only to the web provider.
        /// </summary>
        public Task Undelete(IEnumerable<string> annotationIds) => ExecuteOnlineOnly(() => Web.Undelete(annotationIds));
    }
}
