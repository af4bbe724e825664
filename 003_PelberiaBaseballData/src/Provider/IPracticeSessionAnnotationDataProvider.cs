/*
 * Declares batched asynchronous reads and writes for practice session annotations, keyed by
 * session id or annotation id. It also declares an Undelete that takes annotation ids.
 */
using LanvaLix.Annotation;

namespace Pelberia.Baseball.Data.Provider
{
    public interface IPracticeSessionAnnotationDataProvider
    {
        IPracticeSessionAnnotationDataProvider Local { get; }

        Task<IEnumerable<PracticeSessionAnnotation>> GetBySession(IEnumerable<string> sessionIds, CancellationToken cancellation = default);

        Task<IEnumerable<PracticeSessionAnnotation>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default);

        Task Insert(IEnumerable<PracticeSessionAnnotation> annotations);

        Task Update(IEnumerable<PracticeSessionAnnotation> annotations);

        Task DeleteById(IEnumerable<string> annotationIds);

        /// <summary>
        /// cleanChangesStore has no default, so each caller must pass it.
        /// </summary>
        Task DeleteBySession(IEnumerable<string> sessionIds, bool cleanChangesStore);

        Task Undelete(IEnumerable<string> annotationIds);
    }
}
