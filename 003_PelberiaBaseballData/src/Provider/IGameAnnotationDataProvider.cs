/*
 * Declares the store for BaseballTeamLoggerBaseballGameAnnotation records. It reads by game or
 * annotation ids, does batch insert and update, deletes by ids or games, and undeletes by ids.
 * Local gives a second provider of the same interface.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanvaLix.Annotation;

namespace Pelberia.Baseball.Data.Provider
{
    public interface IGameAnnotationDataProvider
    {
        IGameAnnotationDataProvider Local { get; }

        Task<IEnumerable<BaseballTeamLoggerBaseballGameAnnotation>> GetByGame(IEnumerable<string> gameIds, CancellationToken cancellation = default);

        Task<IEnumerable<BaseballTeamLoggerBaseballGameAnnotation>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default);

        Task Insert(IEnumerable<BaseballTeamLoggerBaseballGameAnnotation> annotations);

        Task Update(IEnumerable<BaseballTeamLoggerBaseballGameAnnotation> annotations);

        Task DeleteById(IEnumerable<string> annotationIds);

        /// <summary>
        /// cleanChangesStore has no default here, so every caller chooses it.
        /// </summary>
        Task DeleteByGame(IEnumerable<string> gameIds, bool cleanChangesStore);

        Task Undelete(IEnumerable<string> annotationIds);
    }
}
